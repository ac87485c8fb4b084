/*
 * Holds device and channel names read from an XML file and writes edits back to it. LoadFiles must
 * run first, because it records the path that later saves use. updateChannelNametoFile changes one
 * name in memory, then rebuilds and saves the whole file from the list, while the lookups only
 * read memory. The device list is static, so every instance shares it, and GetInst hands out one
 * shared instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace XSpliteS
{
    public class NamelistMangr
    {
        private string _namelist_path_file = "";
        List<string> _namelist_list = new List<string>();
        static List<XSpliteS.SmartDevice> _device_list = new List<XSpliteS.SmartDevice>();
        static NamelistMangr m_nameListInst = new NamelistMangr();

        public static NamelistMangr GetInst()
        {
            return m_nameListInst;
        }

        public Boolean LoadFiles(String file_path)
        {
            _namelist_path_file = file_path;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load( file_path );
            XmlNodeList nl = doc.GetElementsByTagName("devices");
            _namelist_list.Clear();
            _device_list.Clear();
            foreach (XmlNode n1_node in nl) {
                XmlElement elmt1 = (XmlElement)n1_node;
                XmlNodeList n2_nl = elmt1.ChildNodes;
                foreach (XmlNode n2_node in n2_nl) {
                    // Each child needs Id, name, channel0 and channel1 attributes. A non-numeric
                    // Id makes int.Parse throw, and an exception here leaves the already-cleared
                    // lists partly filled.
                    String id_str = n2_node.Attributes["Id"].Value;
                    String name = n2_node.Attributes["name"].Value;
                    XSpliteS.SmartDevice device = new XSpliteS.SmartDevice();
                    device.Id = int.Parse(id_str);
                    device.name = name;
                    device.channel0 = n2_node.Attributes["channel0"].Value;
                    device.channel1 = n2_node.Attributes["channel1"].Value;
                    _device_list.Add(device);
                }
            }
            return true;
        }

        public void updateChannelNametoFile(UInt32 devId, int channelId, String newName) {
            for (int i = 0; i < _device_list.Count; i++) {
                if (_device_list[i].Id == (long)devId) {
                    // A negative channelId renames the device, 0 and 1 rename a channel, and any
                    // other value changes nothing, though the file is still rewritten.
                    if (channelId < 0) {
                        _device_list[i].name = newName;
                    }
                    else if (channelId == 0) {
                        _device_list[i].channel0 = newName;
                    }
                    else if (1 == channelId) {
                        _device_list[i].channel1 = newName;
                    }
                }
            }

            XmlDocument xmldoc = new XmlDocument();
            XmlDeclaration xmldecl;
            xmldecl = xmldoc.CreateXmlDeclaration("1.0", "utf-8", null);	
            xmldoc.AppendChild(xmldecl);
            XmlElement root = xmldoc.CreateElement("devices"); 

            for (int i=0; i < _device_list.Count; i++) {
                XSpliteS.SmartDevice d = _device_list[i];
                XmlElement dev = xmldoc.CreateElement("device"); 
                // Ids are written as 1-based positions, not as the stored Id: devices loaded with
                // Ids 5 and 9 are saved as 1 and 2.
                dev.SetAttribute("Id", (i + 1).ToString());
                dev.SetAttribute("name", d.name);
                dev.SetAttribute("channel0", d.channel0);
                dev.SetAttribute("channel1", d.channel1);
                root.AppendChild(dev); 
            }

            xmldoc.AppendChild(root);
            xmldoc.Save(_namelist_path_file);
        }

        public String getChannelNameById(UInt32 channelId) {
            for (int i = 0; i < _namelist_list.Count; i++) {
                // This is a position lookup: channelId 1 returns the first entry, while 0 or
                // anything past the count gives an empty string.
                if ((i + 1) == channelId) {
                    return _namelist_list[i];
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the first device whose Id matches, or null if none does; channelId does not
        /// affect the result.
        /// </summary>
        public XSpliteS.SmartDevice getChannelNameById(UInt32 deviceId, int channelId)
        {
            for (int i = 0; i < _device_list.Count; i++)
            {
                if (_device_list[i].Id == (long)deviceId)
                {
                    return _device_list[i];
                }
            }
            return null;
        }
    }
}
