/*
 * Holds a layout file entry as an id and a name, and derives the name with its ".xml" or ".XML"
 * text stripped.
 */
using System;
using System.Linq;

namespace XSpliteS.GUII.Dlg
{
    public class LayoutFileItem
    {
        #region Constructor
        public LayoutFileItem(int id_, string name_)
        {
            Id = id_;
            Name = name_;
        }
        #endregion //Constructor

        #region Property
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private int id;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string RawName
        {
            get
            {
                // Stays empty unless a listed spelling matches, so a name like "scene.Xml" yields
                // "" rather than the name.
                string str = "";
                if( name.Contains( ".xml" ) )
                {
                    str = name.Replace( ".xml", "" );
                }
                // Runs after the lowercase check and replaces its result, so "a.xml.XML" gives
                // "a.xml".
                if( name.Contains( ".XML" ) )
                {
                    str = name.Replace( ".XML", "" );
                }

                return ( str );
            }
        }
        #endregion //Property
    }
}
