/*
 * Keeps an in-memory catalogue of monitor manufacturers and their models, read from an XML file,
 * plus a remembered manufacturer/model selection. One shared instance is created on the first
 * getInstance call. LoadMonitorsFiles clears and rebuilds facturerList_, takes the selection from
 * the root attributes and records the file path. SaveMonitorsFile rewrites that same path from
 * facturerList_, so Load must come first. GetSelectedFacturerAndModel then finds the stored record
 * matching the selection.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.ObjectModel;

namespace XSpliteS
{
    /// <summary>
    /// One monitor model as read from a model element. Sizes are in millimetres. screenWidth and
    /// screenHeight are recomputed from resolution and dot pitch on every save.
    /// </summary>
    public class cls_monitors
    {
        public int Id { set; get; }
        public string manufacturer { set; get; }
        public string model { set; get; }
        public double screenWidth;          ///< screen width,unit is mm
        public double screenHeight;         ///< screen height,unit is mm
        public double bezelLeft;            ///< bezel left
        public double bezelRight;           ///< bezel right
        public double bezelTop;             ///< bezel top
        public double bezelBottom;          ///< bezel bottom
        public int resolutionWidth;         ///< resolution width
        public int resolutionHeight;        ///< resolution height
        public int refreshRate;             ///< refresh rate,unit is Hz
        public double dotPitch;             ///< pixel dot pitch,unit is mm
    }
    public class MonitorUtility
    {
        /// <summary>
        /// Creates the single instance on first use; later calls return the same object.
        /// </summary>
        public static MonitorUtility getInstance()
        {
            if (_monitorUtility == null)
            {
                _monitorUtility = new MonitorUtility();
            }
            return _monitorUtility;
        }
        /// <summary>
        /// Throws, rather than returning false, when the file is missing, the XML is malformed, or
        /// an expected attribute or number is absent. Every normal exit returns true.
        /// </summary>
        public bool LoadMonitorsFiles(string file_path)
        {
            // Clearing first means reloading replaces the catalogue instead of appending
            // duplicates.
            facturerList_.Clear();
            _monitor_path_file = file_path;
            XmlDocument doc = new XmlDocument();
            // A null resolver stops XmlDocument from fetching external DTDs or entities while
            // loading.
            doc.XmlResolver = null;
            doc.Load(_monitor_path_file);
            // Matches every element named facturers anywhere in the file, not only the root.
            XmlNodeList facturers = doc.GetElementsByTagName("facturers");
            cls_monitors monitor = null;

            UtilityDll.OutputDebugStringW("LoadMonitorsFiles() entry");
            foreach (XmlNode item in facturers)
            {
                XmlElement node1 = (XmlElement)item;
               
                XmlNodeList modelList = node1.ChildNodes;
                // The selection is read only when the element has exactly two attributes, expected
                // to be manufacturer and model, the pair SaveMonitorsFile writes. Otherwise the
                // previous selection is kept.
                if (node1.Attributes.Count == 2)
                {
                    selected_facturer = node1.Attributes["manufacturer"].Value;
                    selected_model = node1.Attributes["model"].Value;
                }
                foreach (XmlNode i in modelList)
                {
                    System.Console.WriteLine(i.Name);
                    if (i.Name == "facturer")
                    {
                        XmlElement e = (XmlElement)i;
                        XmlNodeList models = e.ChildNodes;
                        System.Console.WriteLine("modelList= " + models.Count.ToString());
                        Facturer f = new Facturer();
                        // Without exactly two attributes, the manufacturer keeps Id 0 and a null
                        // name, and its models inherit that null name.
                        if (i.Attributes.Count == 2)
                        {
                            f.Id = Int32.Parse(i.Attributes["Id"].Value);
                            f.manufacturer = i.Attributes["manufacturer"].Value;
                        }
                        // Added before its models are read, so a manufacturer with no model
                        // children still appears in the list.
                        facturerList_.Add(f);
                        foreach (XmlNode m in models)
                        {
                            System.Console.WriteLine(m.Name);
                            // Children with other names, such as comments, are skipped.
                            if (m.Name == "model")
                            {
                                monitor = new cls_monitors();
                                // Every listed attribute must be present. Integers go through
                                // Int32.Parse. Decimals go through MyDoubleParse, which accepts
                                // either '.' or ',' as the separator whatever the current culture.
                                monitor.Id = Int32.Parse(m.Attributes["Id"].Value);
                                // The name comes from the parent facturer, not from the model's
                                // own manufacturer attribute.
                                monitor.manufacturer = f.manufacturer;
                                monitor.model = m.Attributes["model"].Value;
                                monitor.screenWidth = UtilityDll.MyDoubleParse(m.Attributes["screenWidth"].Value);
                                monitor.screenHeight = UtilityDll.MyDoubleParse(m.Attributes["screenHeight"].Value);
                                monitor.bezelLeft = UtilityDll.MyDoubleParse(m.Attributes["bezelLeft"].Value);
                                monitor.bezelRight = UtilityDll.MyDoubleParse(m.Attributes["bezelRight"].Value);
                                monitor.bezelTop = UtilityDll.MyDoubleParse(m.Attributes["bezelTop"].Value);
                                monitor.bezelBottom = UtilityDll.MyDoubleParse(m.Attributes["bezelBottom"].Value);
                                monitor.resolutionWidth = Int32.Parse(m.Attributes["resolutionWidth"].Value);
                                monitor.resolutionHeight = Int32.Parse(m.Attributes["resolutionHeight"].Value);
                                monitor.refreshRate = Int32.Parse(m.Attributes["refreshRate"].Value);
                                monitor.dotPitch = UtilityDll.MyDoubleParse(m.Attributes["dotPitch"].Value);
                                f.modelList.Add(monitor);
                            }
                        }
                    }
                }
            }
           
            return true;
        }

        /// <summary>
        /// Saves the selection as the root's attributes, so the next load restores it. Then it
        /// overwrites the file at the path recorded by LoadMonitorsFiles; that path is empty until
        /// a load has run.
        /// </summary>
        public bool SaveMonitorsFile(string facturerName, string ModelName)
        {
            selected_facturer = facturerName;
            selected_model = ModelName;

            //新增一個xml的檔案
            XmlDocument doc = new XmlDocument();
            //新增聲明，看xml檔最上面那行的 <?xml version="1.0" encoding="utf-8" ?> 用來描述xml的相關信息
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(dec);
            //新增根元素
            XmlElement root = doc.CreateElement("facturers");
            string valueText;
            root.SetAttribute("manufacturer", facturerName);
            root.SetAttribute("model", ModelName);

            for (int i = 0; i < facturerList_.Count; i++)
            {
                Facturer f = facturerList_[i];
                XmlElement fe = doc.CreateElement("facturer");
                fe.SetAttribute("Id", f.Id.ToString());
                fe.SetAttribute("manufacturer", f.manufacturer);

                for (int k = 0; k < f.modelList.Count; k++)
                {
                    cls_monitors m = f.modelList[k];
                    XmlElement me = doc.CreateElement("model");
                    me.SetAttribute("Id", m.Id.ToString());
                    me.SetAttribute("manufacturer", m.manufacturer);
                    me.SetAttribute("model", m.model);
                    // Also updates the in-memory record. For example, 1920 × 0.2745 gives 527.04
                    // mm.
                    m.screenWidth = m.resolutionWidth * m.dotPitch;
                    
                    // "0.00" rounds to two decimals. In cultures with a comma decimal separator
                    // this gives "527,04", which is rewritten to "527.04" so the file always uses
                    // a dot.
                    valueText = m.screenWidth.ToString("0.00");  
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("screenWidth", valueText);
                    m.screenHeight = m.resolutionHeight * m.dotPitch;

                    valueText = m.screenHeight.ToString("0.00");
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("screenHeight", valueText);

                    valueText = m.bezelLeft.ToString("0.00");
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("bezelLeft", valueText);
                    valueText = m.bezelRight.ToString("0.00");
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("bezelRight", valueText);
                    valueText = m.bezelTop.ToString("0.00");
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("bezelTop", valueText);
                    valueText = m.bezelBottom.ToString("0.00");
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("bezelBottom", valueText);
                
                    // Plain integer ToString has no group separators, so the comma replacement
                    // leaves these values unchanged.
                    valueText = m.resolutionWidth.ToString();
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("resolutionWidth", valueText);
                    valueText = m.resolutionHeight.ToString();
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("resolutionHeight", valueText);
                    valueText = m.refreshRate.ToString();
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("refreshRate", valueText);
                    // Dot pitch uses default formatting rather than "0.00", so a value such as
                    // 0.2745 keeps all its digits.
                    valueText = m.dotPitch.ToString();
                    if (valueText.Contains(','))
                    {
                        valueText = valueText.Replace(',', '.');
                    }
                    me.SetAttribute("dotPitch", valueText);
                    fe.AppendChild(me);
                }
                root.AppendChild(fe);
            }
            doc.AppendChild(root);
            // Replaces the whole file with the rebuilt document.
            doc.Save(_monitor_path_file);
            return true;
        }
        /// <summary>
        /// Returns the first stored record whose manufacturer and model names equal the selection,
        /// compared case-sensitively. It hands back the stored object itself. If one same-named
        /// manufacturer lacks the model, the search continues with later ones. Returns false with
        /// model unchanged when nothing matches.
        /// </summary>
        public bool GetSelectedFacturerAndModel(ref cls_monitors model)
        {
            int count = facturerList_.Count;
            for (int i = 0; i < count; ++i)
            {
                if (facturerList_[i].manufacturer == selected_facturer)
                {
                    for (int k = 0; k < facturerList_[i].modelList.Count; ++k)
                    {
                        if (facturerList_[i].modelList[k].model == selected_model)
                        {
                            model = facturerList_[i].modelList[k];
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Private, so instances come only from getInstance.
        /// </summary>
        private MonitorUtility()
        {
            _monitor_path_file = "";
        }

        private string _monitor_path_file;
        public string selected_facturer = "";
        public string selected_model = "";
        public ObservableCollection<Facturer> facturerList_ = new ObservableCollection<Facturer>();
        private static MonitorUtility _monitorUtility;
    }
}
