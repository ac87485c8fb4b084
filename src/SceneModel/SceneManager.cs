/*
 * Keeps one shared in-memory table of 16 scene slots and mirrors the saved ones to an XML file.
 * The single instance builds every slot at construction, so slots are never added or removed.
 * Loading, saving, renaming and deleting only change a slot's Name and Saved flag. Each change
 * rewrites the whole file from the table, writing only slots marked Saved, and only panel 0 is
 * treated as holding saved scenes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using XSpliteS.Model;

namespace XSpliteS.SceneModel
{
    /// <summary>
    /// 设备场景列表: one row for every scene slot of the devices, saved or not. A saved slot has
    /// a name; an empty slot has none. The list lives in Data\scene_list.xml.
    /// </summary>
    public class SceneManager
    {
        /// <summary>
        /// Scene slots 1..SCENE_SLOT_COUNT, as many as each device keeps.
        /// </summary>
        public const int SCENE_SLOT_COUNT = 16;

        public class DeviceScene : ModelBase
        {
            private string m_name = "";
            public int Id { get; set; }
            public string Name
            {
                get { return m_name; }
                // A null value is stored as an empty string, so Name is never null; only Name
                // raises a change notice, Saved does not.
                set { m_name = value ?? ""; OnPropertyChanged("Name"); }
            }
            public bool Saved { get; set; }
        }

        private static SceneManager m_inst = new SceneManager();
        private ObservableCollection<DeviceScene> m_scenes = new ObservableCollection<DeviceScene>();

        private SceneManager()
        {
            // Ids run from 1 to 16, so Find returns null for 0 or 17, and every method then
            // ignores that id.
            for (int i = 1; i <= SCENE_SLOT_COUNT; i++)
            {
                m_scenes.Add(new DeviceScene() { Id = i });
            }
        }

        public static SceneManager GetInst()
        {
            return m_inst;
        }

        private string FileName
        {
            get { return Global.App_path + "\\Data\\scene_list.xml"; }
        }

        /// <summary>
        /// Reads the saved scenes; an absent or broken file means no saved scene.
        /// </summary>
        public void loadAllSceneFile()
        {
            // Clearing first means slots absent from the file end up unsaved; for example, a file
            // listing only Id 3 leaves slots 1-2 and 4-16 empty.
            foreach (DeviceScene scene in m_scenes)
            {
                scene.Saved = false;
                scene.Name = "";
            }
            if (!File.Exists(FileName))
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FileName);
                foreach (XmlNode node in doc.GetElementsByTagName("scene"))
                {
                    int id = 0;
                    // A scene element without an Id or Name attribute throws a
                    // NullReferenceException, which ends the loop; slots filled before it stay
                    // saved. With a duplicate Id, the later element wins.
                    if (int.TryParse(node.Attributes["Id"].Value, out id) && Find(id) != null)
                    {
                        Find(id).Name = node.Attributes["Name"].Value;
                        Find(id).Saved = true;
                    }
                }
            }
            catch (Exception err)
            {
                // The error is only printed, and the table keeps whatever was read before it.
                Console.WriteLine(err.Message);
            }
        }

        private void SaveFile()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("scene_list");
            foreach (DeviceScene scene in m_scenes)
            {
                if (scene.Saved)
                {
                    XmlElement child = doc.CreateElement("scene");
                    child.SetAttribute("Id", scene.Id.ToString());
                    child.SetAttribute("Name", scene.Name);
                    root.AppendChild(child);
                }
            }
            doc.AppendChild(root);
            // Nothing catches a write failure here, so the caller gets the exception after the
            // in-memory slot has already changed.
            doc.Save(FileName);
        }

        private DeviceScene Find(int id)
        {
            foreach (DeviceScene scene in m_scenes)
            {
                if (scene.Id == id)
                {
                    return scene;
                }
            }
            return null;
        }

        /// <summary>
        /// The live list of slots; only panel 0 exists.
        /// </summary>
        public ObservableCollection<DeviceScene> GetSceneListByPanel(int panel)
        {
            return m_scenes;
        }

        public bool IsExistSceneId(int panel, int id)
        {
            DeviceScene scene = Find(id);
            // Because the panel is checked here, rename, delete and get fail for any panel but 0,
            // while SaveSceneLayout takes no panel and accepts any slot 1-16.
            return panel == 0 && scene != null && scene.Saved;
        }

        public void SaveSceneLayout(int id, string name)
        {
            DeviceScene scene = Find(id);
            if (scene != null)
            {
                scene.Name = name;
                scene.Saved = true;
                SaveFile();
            }
        }

        public void UpdateSceneNameById(int panel, int id, string name)
        {
            if (IsExistSceneId(panel, id))
            {
                Find(id).Name = name;
                SaveFile();
            }
        }

        public void DeleteSceneById(int panel, int id)
        {
            if (IsExistSceneId(panel, id))
            {
                // The slot stays in the list with an empty name, so views bound to the live
                // collection keep showing it.
                Find(id).Name = "";
                Find(id).Saved = false;
                SaveFile();
            }
        }

        /// <summary>
        /// When this returns false, scene is left as the caller passed it.
        /// </summary>
        public bool GetSceneById(int panel, int id, ref DeviceScene scene)
        {
            if (IsExistSceneId(panel, id))
            {
                scene = Find(id);
                return true;
            }
            return false;
        }
    }
}
