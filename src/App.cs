using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using XSpliteS.Model;
using XSpliteS.ModelDatas;

namespace XSpliteS
{
    public class App : Application
    {
        public App()
        {
            string pgmPath = System.Environment.CurrentDirectory;

            Global.dropdownResolutionId = 11; // select a default resolution.
            Global.App_path = pgmPath;
            loadGlobalVar();
            
            string nameList_xmlPath = Global.App_path + "\\Data\\NameList.xml";
            NamelistMangr namelistMrg = NamelistMangr.GetInst();

            namelistMrg.LoadFiles(nameList_xmlPath);

            SeldeNexModel smartDB = SeldeNexModel.GetInst();
            string dev_list_path = Global.App_path + "\\Data\\dev_list.xml";
            string dev_link_str=Global.App_path + "\\Data\\dev_link.xml";
            smartDB.SetDevLinkPath(dev_link_str);
            smartDB.loadDB(dev_list_path);
            UtilityDll.OutputDebugStringW("App::App() exit smartDB.loadDB(file_name); ");
            MonitorDatabase monitorDB = MonitorDatabase.getInstance();

            monitorDB.loadMonitorDatabase();
            cls_monitors selFM = new cls_monitors();
            bool bret = monitorDB.GetSelectedFacturerAndModel(ref selFM);
            if (bret == true)
            {
                Global.dropdownManufacturer_name = selFM.manufacturer;
                Global.dropdownModel_name = selFM.model;
            }

            string iniFile_name = Global.App_path + "\\Data\\StandResolution.ini";
            ResolutionFile stdResFile = ResolutionFile.GetInst();

            stdResFile.LoadIniFile(iniFile_name);

            LanguageFileMangr languageFMrg = LanguageFileMangr.GetInst();

            string language_file = Global.App_path + "\\Data\\Language";

            languageFMrg.LoadLanguageFile(language_file);

            string mediaPath = Global.App_path + "\\Media";
            MediaCollection medias = MediaCollection.GetInst();
            medias.setPath(mediaPath);

            SceneModel.SceneManager sceneModel = SceneModel.SceneManager.GetInst();

            sceneModel.loadAllSceneFile();

            string vsposfile = Global.App_path + "\\Data\\VSPos.ini";

            VisualElementPosManager.GetInst().SetFileName(vsposfile);

            string version_path = Global.App_path + "/Data/version.txt";
            string lib_version = UtilityDll.ReadIniData("setting", "version", "3.0.0.0", version_path);
            string majorVersion = lib_version.Substring(0, 1);
            gui.version = Convert.ToInt32(majorVersion);
        }

        private void loadGlobalVar()
        {
            string _inifile = Global.App_path + "\\Data\\global.ini";


            Global.dropdownManufacturer_name = "";
            string lang = UtilityDll.ReadIniData("setting", "lang", "English",
                        _inifile);
            if (lang.Length <= 3)
            {
                lang = "English";
            }
            Global.languageId = lang;

            string manufacturer = UtilityDll.ReadIniData("manufacturer_model", "Manufacturer", "0",
                                    _inifile);
            Global.dropdownManufacturer_name = manufacturer;
            string model = UtilityDll.ReadIniData("manufacturer_model", "Models", "0",
                                    _inifile);
            Global.dropdownModel_name = model;


            String screen_count = UtilityDll.ReadIniData("output", "max_screen_count", "0", _inifile);

            Int32 int32_screencount = 0;
            Global.MaxLedScreenCount = 0;
            if (Int32.TryParse(screen_count, out int32_screencount) == true)
            {
                Global.MaxLedScreenCount = int32_screencount;
            }


            string isAutoConnect = UtilityDll.ReadIniData("AutoConnect", "enable", "0", _inifile);
            if ("0" == isAutoConnect)
            {
                Global.bEnableAutoConnect = false;
            }
            else
            {
                Global.bEnableAutoConnect = true;
            }

            string trytotime = UtilityDll.ReadIniData("AutoConnect", "try_to_time", "5", _inifile);
            Global.try_to_time = Int32.Parse(trytotime);

            string time_interval = UtilityDll.ReadIniData("AutoConnect", "time_interval", "20", _inifile);
            Global.time_interval = Int32.Parse(time_interval);
        }


        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("GUI.xaml", System.UriKind.Relative);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main()
        {
            XSpliteS.App app = new XSpliteS.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
