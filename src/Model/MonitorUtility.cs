/*
 * Wraps the MonitorUtility singleton's manufacturer list in MonitorDatabase, a lazily created
 * singleton that finds, adds and updates monitor models and saves them back. The data is a list of
 * Facturer entries, each owning a modelList of cls_monitors. Every lookup compares names exactly
 * and takes the first manufacturer that matches. loadMonitorDatabase hands the path of
 * Data\monitors.xml to MonitorUtility.LoadMonitorsFiles, and later calls read facturerList_ as it
 * then stands. MonitorEntry is a flat record of one model's sizes, bezels, resolution and refresh
 * rate, used both as a lookup result and as input to addToDatabase.
 */
using System;
using System.Collections.ObjectModel;


using System.Runtime.Serialization.Json;


namespace XSpliteS.Model
{
    /// <summary>
    /// Pairs a numeric ID with a display name.
    /// </summary>
    public class NameIdInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    public class MonitorDatabase
    {
        /// <summary>
        /// Private, so getInstance is the only way to obtain the instance.
        /// </summary>
        private MonitorDatabase()
        {

        }


        /// <summary>
        /// Delegates to MonitorUtility's method of the same name; the ref lets that call replace
        /// the caller's model, and the bool is that call's result.
        /// </summary>
        public bool GetSelectedFacturerAndModel(ref cls_monitors vModel)
        {
            MonitorUtility helper = MonitorUtility.getInstance();

            return helper.GetSelectedFacturerAndModel(ref vModel);
        }

        /// <summary>
        /// Returns a new MonitorEntry for the model named model under the first manufacturer named
        /// manufacturer, or null when either name is not found.
        /// </summary>
        public MonitorEntry lookupMonitorEntry( String manufacturer, String model)
        {
            MonitorEntry res = null;

            MonitorUtility monitorUtility = MonitorUtility.getInstance();
            ObservableCollection<Facturer> monitorsList = monitorUtility.facturerList_;
            int NumOfFacturer = monitorsList.Count;
  
            if (NumOfFacturer > 0)
            {
                for (int i = 0; i < NumOfFacturer; i++)
                {
                    Facturer oneFacturer = monitorsList[i];

                    if (oneFacturer.manufacturer == manufacturer)
                    {
                        for (int j = 0; j < oneFacturer.modelList.Count; j++)
                        {
                            cls_monitors oneModel = oneFacturer.modelList[j];

                            if (oneModel.model == model)
                            {
                                res = new MonitorEntry();

                                res.manufacturer = oneModel.manufacturer;
                                res.model = oneModel.model;
                                res.screenWidth = oneModel.screenWidth;
                                res.screenHeight = oneModel.screenHeight;
                                res.bezelLeft = oneModel.bezelLeft;
                                res.bezelRight = oneModel.bezelRight;
                                res.bezelTop = oneModel.bezelTop;
                                res.bezelBottom = oneModel.bezelBottom;
                                res.resolutionWidth = oneModel.resolutionWidth;
                                res.resolutionHeight = oneModel.resolutionHeight;
                                res.refreshRate = oneModel.refreshRate;
                                res.DotPitch = oneModel.dotPitch;

                                // 当前选择的分辨率ID
                                ResolutionFile resolutionFile = ResolutionFile.GetInst();
                                ResolutionFile.PIXEL_INFO pixelinfo = new ResolutionFile.PIXEL_INFO();
                                // When Global.dropdownResolutionId resolves, the entry reports
                                // that timing instead of the model's own; on failure the stored
                                // resolution and refresh rate remain.
                                if (resolutionFile.GetResolutionById(
                                    Global.dropdownResolutionId,
                                    ref pixelinfo))
                                {
                                    res.resolutionWidth = pixelinfo.DE_LENGTH;
                                    res.resolutionHeight = pixelinfo.DE_HEIGHT;
                                    res.refreshRate = pixelinfo.RefreshRate;
                                }

                                return res;
                            }
                        }
                        // Only the first manufacturer with a matching name is searched; if its
                        // models lack the name, the search stops and returns null even when a
                        // later entry shares the manufacturer name.
                        break;
                    }
                }
            }
            res = null;
            return res;
        }

        /// <summary>
        /// save the parameter
        /// </summary>
        public bool SaveSelectedMonitorModel(String manufacturer, String model)
        {
            try
            {
                // The selection is stored before the file is written, so it stays in memory even
                // if the save throws or returns false.
                MonitorUtility.getInstance().selected_facturer = manufacturer;
                MonitorUtility.getInstance().selected_model = model;

                return MonitorUtility.getInstance().SaveMonitorsFile(manufacturer, model);
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the method then reports false.
                Console.WriteLine(ex.Message);
            }
            return false;
        }


        public void loadMonitorDatabase()
        {
            UtilityDll.OutputDebugStringW("App::App() entry database.loadMonitorDatabase(); ");
            MonitorUtility monitorUtility = MonitorUtility.getInstance();
            if (monitorUtility != null)
            {
                // The relative path starts with a backslash, so App_path is expected to have no
                // trailing separator.
                string dataFileName = "\\Data\\monitors.xml";
                string dataFilePath = Global.App_path + dataFileName;
                string dData = "";

                dData = string.Format("data_file_path = {0}", dataFilePath);

                monitorUtility.LoadMonitorsFiles(dataFilePath);
            }
            UtilityDll.OutputDebugStringW("App::App() exit database.loadMonitorDatabase(); ");
        }

        /// <summary>
        /// 获取制造商数据
        /// </summary>
        public ObservableCollection<Facturer> getManufacturerList()
        {
            // Returns the list the database holds, so changes the caller makes alter the database
            // itself.
            MonitorUtility monitorUtility = MonitorUtility.getInstance();
            return monitorUtility.facturerList_;
        }

        public bool IsModelBelong2Facturer(String facturerName, String modelName)
        {
            bool res = false;
            ObservableCollection<cls_monitors> mfModelList = getManufacturerModelsList(facturerName);
            // An unknown manufacturer yields a null list, which the loop condition turns into
            // false.
            for (int i = 0; mfModelList != null && i < mfModelList.Count; i++)
            {
                if (mfModelList[i].model == modelName)
                {
                    return true;
                }
            }
            return res;
        }

        public bool GetFirstModelFromFacturer(String facturerName, ref cls_monitors model)
        {
            ObservableCollection<cls_monitors> mfModelList = getManufacturerModelsList(facturerName);
            // On false, model keeps whatever the caller passed in.
            if (mfModelList != null && mfModelList.Count > 0)
            {
                model = mfModelList[0];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the modelList of the first manufacturer named facturerName, which is the same
        /// collection the database holds, or null when no name matches.
        /// </summary>
        public ObservableCollection<cls_monitors> getManufacturerModelsList(String facturerName)
        {
            ObservableCollection<cls_monitors> ModelsList = null;

            MonitorUtility monitorUtility = MonitorUtility.getInstance();
            ObservableCollection<Facturer> monitorsList = monitorUtility.facturerList_;
            int NumOfFacturer = monitorsList.Count;

            for (int i = 0; i < NumOfFacturer; i++)
            {
                if (monitorsList[i].manufacturer == facturerName)
                {
                    ModelsList = monitorsList[i].modelList;
                    break;
                }
            }

            return ModelsList;
        }

        /// <summary>
        /// Updates a model in place when both its manufacturer and its model name exist. Otherwise
        /// it adds a model to an existing manufacturer, or creates a manufacturer holding the new
        /// model. It then writes the monitors file.
        /// </summary>
        public void addToDatabase(MonitorEntry entry)
        {
            MonitorUtility monitorUtility = MonitorUtility.getInstance();
            ObservableCollection<Facturer> monitorsList = monitorUtility.facturerList_;
            // The count is taken before any manufacturer is added, so the loops below see only the
            // entries that already existed.
            int NumOfFacturer = monitorsList.Count;

            bool bModelExist = false;
            bool bFacturerExist = false;

            int ModelMaxId = 1;
            int FacturerMaxId = 1;

            for (int i = 0; i < NumOfFacturer; i++)
            {
                if (monitorsList[i].manufacturer == entry.manufacturer)
                {
                    bFacturerExist = true;

                    for (int j = 0; j < monitorsList[i].modelList.Count; j++)
                    {
                        if (monitorsList[i].modelList[j].model == entry.model)
                        {
                            bModelExist = true;
                            // The refresh rate is cast to int, so 59.94 is stored as 59.
                            monitorsList[i].modelList[j].refreshRate    = (int)entry.refreshRate;
                            monitorsList[i].modelList[j].resolutionWidth = entry.resolutionWidth;
                            monitorsList[i].modelList[j].resolutionHeight = entry.resolutionHeight;
                            monitorsList[i].modelList[j].dotPitch       = entry.DotPitch;
                            monitorsList[i].modelList[j].bezelTop       = entry.bezelTop;
                            monitorsList[i].modelList[j].bezelBottom    = entry.bezelBottom;
                            monitorsList[i].modelList[j].bezelLeft      = entry.bezelLeft;
                            monitorsList[i].modelList[j].bezelTop       = entry.bezelTop;
                            monitorsList[i].modelList[j].bezelRight     = entry.bezelRight;
                            // Screen size is derived, not copied: a dot pitch of 0.5 with 1920 by
                            // 1080 pixels gives 960 by 540.
                            monitorsList[i].modelList[j].screenWidth    = entry.DotPitch * entry.resolutionWidth;
                            monitorsList[i].modelList[j].screenHeight   = entry.DotPitch * entry.resolutionHeight;

                            // The file is saved here and again at the end of the method.
                            monitorUtility.SaveMonitorsFile(Global.dropdownManufacturer_name, Global.dropdownModel_name);
                            // This break leaves only the model loop, so later manufacturers with
                            // the same name are still scanned.
                            break;
                        }
                    }
                }
            }


            // next id to insert
            for (int i = 0; i < NumOfFacturer; i++)
            {
                // ModelMaxId gathers the highest manufacturer Id, starting from 1. For example,
                // Ids 1, 2 and 5 give 5, which becomes 6 after the increment and is used for a new
                // Facturer.
                if (monitorsList[i].Id >= ModelMaxId)
                    ModelMaxId = monitorsList[i].Id;
            }

            FacturerMaxId = 1;
            // FacturerMaxId collects the highest model Id over every manufacturer, so the new
            // model's Id is not one that any manufacturer already holds.
            for (int i = 0; i < NumOfFacturer; i++)
            {
                for (int j = 0; j < monitorsList[i].modelList.Count; j++)
                {
                    if (monitorsList[i].modelList[j].Id >= FacturerMaxId)
                    {
                        FacturerMaxId = monitorsList[i].modelList[j].Id;
                    }
                }
            }

            // With an empty list both counters stay at 1, so the first manufacturer and the first
            // model each get Id 2.
            ModelMaxId++; FacturerMaxId++;
            // The new model is built even when an existing one was just updated; in that case
            // neither branch below adds it.
            cls_monitors newModel = new cls_monitors();
            {
                newModel.Id = FacturerMaxId; newModel.model = entry.model; newModel.manufacturer = entry.manufacturer;
                newModel.refreshRate = (int)entry.refreshRate;
                newModel.resolutionWidth = entry.resolutionWidth; newModel.resolutionHeight = entry.resolutionHeight;
                newModel.dotPitch = entry.DotPitch;
                newModel.bezelTop = entry.bezelTop; newModel.bezelBottom = entry.bezelBottom;
                newModel.bezelLeft = entry.bezelLeft; newModel.bezelTop = entry.bezelTop; newModel.bezelRight = entry.bezelRight;
                newModel.screenWidth = entry.DotPitch * entry.resolutionWidth; newModel.screenHeight = entry.DotPitch * entry.resolutionHeight;
            }

            if (bFacturerExist == false)
            {
                Facturer newFacturer = new Facturer();
                newFacturer.Id = ModelMaxId;    newFacturer.manufacturer = entry.manufacturer;
                newFacturer.modelList.Add(newModel);
                monitorsList.Add(newFacturer);
            }
            else if (bFacturerExist && bModelExist == false)
            {
                // Adds to the first manufacturer with the entry's name, the same entry the update
                // loop checked first.
                for (int i = 0; i < NumOfFacturer; i++)
                {
                    if (monitorsList[i].manufacturer == entry.manufacturer)
                    {
                        monitorsList[i].modelList.Add(newModel);
                        break;
                    }
                }
            }

            // Saves with Global.dropdownManufacturer_name and dropdownModel_name rather than the
            // entry's names.
            monitorUtility.SaveMonitorsFile(Global.dropdownManufacturer_name, Global.dropdownModel_name);
        }


        #region instance
        static MonitorDatabase()
        {
        }
        private static MonitorDatabase _monitor_database = null;
        /// <summary>
        /// Creates the instance on the first call and returns that same one afterwards.
        /// </summary>
        public static MonitorDatabase getInstance()
        {
            if (_monitor_database == null)
            {
                _monitor_database = new MonitorDatabase();
            }
            return _monitor_database;
        }
        #endregion

    }



    /// <summary>
    /// Holds one model's size, bezel, dot pitch, resolution and refresh-rate values. refreshRate is
    /// a double here, while addToDatabase stores it as an int.
    /// </summary>
    public class MonitorEntry
    {
        public String manufacturer = "";
        public String model = "";
        public double screenWidth;
        public double screenHeight;
        public double DotPitch;
        public double bezelLeft;
        public double bezelRight;
        public double bezelTop;
        public double bezelBottom;
        public int resolutionWidth;
        public int resolutionHeight;
        public double refreshRate;

        public MonitorEntry()
        {

        }

        public bool equals(MonitorEntry entry)
        {
            return true;
        }

        /// <summary>
        /// Copies every field from src into dst; the instance it is called on is neither read nor
        /// changed.
        /// </summary>
        public void copyMonitorDetails(MonitorEntry dst, MonitorEntry src)
        {
            dst.manufacturer = src.manufacturer;
            dst.model = src.model;
            dst.screenWidth = src.screenWidth;
            dst.screenHeight = src.screenHeight;
            dst.bezelLeft = src.bezelLeft;
            dst.bezelRight = src.bezelRight;
            dst.bezelTop = src.bezelTop;
            dst.bezelBottom = src.bezelBottom;
            dst.resolutionWidth = src.resolutionWidth;
            dst.resolutionHeight = src.resolutionHeight;
            dst.refreshRate = src.refreshRate;
            dst.DotPitch = src.DotPitch;

        }
    }
    
}
