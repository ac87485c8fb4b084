/*
 * Saves the video wall to an XML file and puts it back. Saving reads each device's mode and
 * cascade link, the SDK's per-device resolutions, its outputs and its windows. It writes every
 * public field of each struct as an attribute through reflection. Loading first sets modes and
 * links, then clears the SDK caches with SeldeNex_ResetAllDevices, and then refills them from the
 * same tags. WriteFields and ReadFields share one attribute naming, so a field that has no
 * attribute in the file keeps its default value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using XSpliteS.Model;

namespace XSpliteS.SceneModel
{
    /// <summary>
    /// 布局文件: Layout\&lt;name&gt;.xml holds the SDK's outputs, windows and per-device
    /// resolutions, and each device's mode and cascade link. Loading puts them back into the SDK
    /// and SeldeNexModel; the caller then rebuilds the wall and pushes it to the devices.
    /// </summary>
    public class FileSoftScene
    {
        private static FileSoftScene m_inst = new FileSoftScene();

        public static FileSoftScene GetInst()
        {
            return m_inst;
        }

        /// <summary>
        /// Every public field of value as attributes (nested structs with their field name as
        /// prefix), numbers culture-invariant.
        /// </summary>
        private static void WriteFields(XmlElement element, object value, string prefix = "")
        {
            // Only public instance fields are written; properties and non-public fields are left
            // out of the file.
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object one = field.GetValue(value);
                // A field of struct type, such as vScreemEdge, is flattened into the same element:
                // its bezelBottom becomes the attribute "vScreemEdge.bezelBottom".
                if (field.FieldType.IsValueType && !field.FieldType.IsPrimitive && !field.FieldType.IsEnum)
                {
                    WriteFields(element, one, field.Name + ".");
                }
                else
                {
                    // Invariant culture writes 1209.6 as "1209.6" whatever the machine's locale
                    // is, which is how ReadFields parses it back.
                    element.SetAttribute(prefix + field.Name, Convert.ToString(one, CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// The struct arrives boxed, so SetValue changes the box itself; that box is returned for
        /// the caller to unbox, which is why this method returns object rather than void.
        /// </summary>
        private static object ReadFields(XmlElement element, object value, string prefix = "")
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType.IsValueType && !field.FieldType.IsPrimitive && !field.FieldType.IsEnum)
                {
                    // GetValue hands back a boxed copy of the nested struct, so the copy is filled
                    // and then set back; without the outer SetValue the loaded bezels would be
                    // lost.
                    field.SetValue(value, ReadFields(element, field.GetValue(value), field.Name + "."));
                }
                else if (element.HasAttribute(prefix + field.Name))
                {
                    // The text is converted to the field's own type with the invariant culture,
                    // mirroring how WriteFields produced it.
                    field.SetValue(value, Convert.ChangeType(element.GetAttribute(prefix + field.Name), field.FieldType, CultureInfo.InvariantCulture));
                }
            }
            return value;
        }

        private static XmlElement AddChild(XmlNode parent, string name)
        {
            // Elements must be created by the document that will hold them, hence OwnerDocument.
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(child);
            return child;
        }

        /// <summary>
        /// name is bare (no extension); the file is App_path\Layout\name.xml.
        /// </summary>
        public void SaveLayoutFile(string name)
        {
            SeldeNexSDK sdk = SeldeNexSDK.GetInst();
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("layout");
            doc.AppendChild(root);

            XmlElement devices = AddChild(root, "dev_list");
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                XmlElement child = AddChild(devices, "dev");
                child.SetAttribute("Id", dev.Id.ToString());
                // The mode is read from the SDK with GetDeviceMode rather than from the record's
                // deviceMode, so a mode set only through UpdateDeviceMode is still saved.
                child.SetAttribute("DevMode", ((int)sdk.GetDeviceMode(dev.Id)).ToString());
                child.SetAttribute("DevLinkNextDevId", dev.DevLink_NextDevId.ToString());
            }
            XmlElement resolutions = AddChild(root, "resolutions");
            // The loop runs over a copy of m_devResolution, so a change to the dictionary during
            // the loop cannot stop the enumeration; ToArray below does the same for the lists.
            foreach (KeyValuePair<uint, SMART_RESOLUTIONEX> res in new Dictionary<uint, SMART_RESOLUTIONEX>(sdk.m_devResolution))
            {
                XmlElement child = AddChild(resolutions, "res");
                child.SetAttribute("devId", res.Key.ToString());
                WriteFields(child, res.Value);
            }
            XmlElement outputs = AddChild(root, "outputs");
            foreach (SMART_LED_OUTPUTCHANNEL output in sdk.m_smartOutputChannel.ToArray())
            {
                WriteFields(AddChild(outputs, "output"), output);
            }
            XmlElement windows = AddChild(root, "windows");
            foreach (SMART_WINCONTEXT win in sdk.m_smartWindowList.ToArray())
            {
                WriteFields(AddChild(windows, "win"), win);
            }

            // The Layout folder is created when it is missing, and Save replaces a file that
            // already has that name.
            string dir = Path.Combine(Global.App_path, "Layout");
            Directory.CreateDirectory(dir);
            doc.Save(Path.Combine(dir, name + ".xml"));
        }

        public void LoadLayoutFromFile(string fullPath)
        {
            SeldeNexSDK sdk = SeldeNexSDK.GetInst();
            SeldeNexModel model = SeldeNexModel.GetInst();
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading fetches no external DTD or entity.
            doc.XmlResolver = null;
            doc.Load(fullPath);

            // GetElementsByTagName searches the whole document, whichever parent holds the
            // element; an Id that has no device in the model is skipped.
            foreach (XmlElement dev in doc.GetElementsByTagName("dev"))
            {
                RENTAREN_DEVICE_IP device = null;
                uint id = uint.Parse(dev.GetAttribute("Id"));
                if (model.GetDeviceIP(id, ref device))
                {
                    EnumDeviceMode mode = (EnumDeviceMode)int.Parse(dev.GetAttribute("DevMode"));
                    // The mode is set both in the SDK and on the device record, so GetDeviceMode
                    // and deviceMode agree afterwards.
                    sdk.UpdateDeviceMode(id, mode);
                    device.deviceMode = (int)mode;
                    device.DevLink_NextDevId = uint.Parse(dev.GetAttribute("DevLinkNextDevId"));
                }
            }
            // Runs after the modes and links are set, which survive it, and before the lists are
            // refilled. The Add calls below append, so without it old outputs and windows would
            // stay beside the loaded ones.
            sdk.SeldeNex_ResetAllDevices();
            foreach (XmlElement res in doc.GetElementsByTagName("res"))
            {
                // The indexer replaces any entry the device already has.
                sdk.m_devResolution[uint.Parse(res.GetAttribute("devId"))] = (SMART_RESOLUTIONEX)ReadFields(res, new SMART_RESOLUTIONEX());
            }
            foreach (XmlElement output in doc.GetElementsByTagName("output"))
            {
                sdk.m_smartOutputChannel.Add((SMART_LED_OUTPUTCHANNEL)ReadFields(output, new SMART_LED_OUTPUTCHANNEL()));
            }
            foreach (XmlElement win in doc.GetElementsByTagName("win"))
            {
                sdk.m_smartWindowList.Add((SMART_WINCONTEXT)ReadFields(win, new SMART_WINCONTEXT()));
            }
        }
    }
}
