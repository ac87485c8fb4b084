/*
 * Models one node of a channel tree for display, either a device root or a child channel, and each
 * node holds its own observable list of child nodes. Setting Valid picks the node's icon path from
 * the node type held at that moment, so NodeType has to be set before Valid. Only Name raises
 * PropertyChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace XSpliteS.Model
{
    public class HardwareChannel : INotifyPropertyChanged
    {
        private uint Id;
        private string name;
        private string icon;
        /// <summary>
        /// Read only by the Valid setter to choose between the two icon pairs, so changing it later
        /// leaves the icon as it was until Valid is assigned again.
        /// </summary>
        private NODETYPE nodeType;
        private bool valid;
        public bool Valid
        {
            get { return this.valid; }
            set
            {
                this.valid = value;
                // 根节点
                if (this.nodeType == NODETYPE.NODETYPE_DEVICE)
                {
                    // Device nodes get the normal or disabled favicon path, and every other node
                    // type gets the green or gray stone path, all built on Global.App_path.
                    if (valid == true)
                    {
                        icon = Global.App_path + "/Images/favicon.png";
                    }
                    else
                    {
                        icon = Global.App_path + "/Images/favicon_disenble.png";
                    }
                }
                else    // 子节点
                {
                    if (valid == true) { icon = Global.App_path + "/Images/greenStone.png"; }
                    else { icon = Global.App_path + "/Images/grayStone.png"; }
                }
            }
        }
        public NODETYPE NodeType
        {
            get { return this.nodeType; }
            set { this.nodeType = value; }
        }
        /// <summary>
        /// Sets valid and Icon directly without running the Valid setter, so the node has an empty
        /// icon path until Valid is assigned.
        /// </summary>
        public HardwareChannel()
        {
            this.valid = false;
            this.Id = 0;
            this.name = "信号源";
            this.name = "Local-Channel";
            Icon = "";
        }
        /// <summary>
        /// Has no change notification, so a bound view shows a new icon only when it reads the
        /// property again.
        /// </summary>
        public string Icon
        {
            get { return this.icon; }
            set { this.icon = value; }
        }
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Name"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
        /// <summary>
        /// Each node starts with its own empty collection, so adding children to one node never
        /// touches another; the setter replaces the whole collection.
        /// </summary>
        private ObservableCollection<HardwareChannel> childs = new ObservableCollection<HardwareChannel>();
        public ObservableCollection<HardwareChannel> Childs
        {
            get
            {
                return this.childs;
            }
            set
            {
                this.childs = value;
            }
        }
        public uint ID
        {
            get
            {
                return this.Id;
            }
            set
            {
                this.Id = value;
            }
        }
    }
}
