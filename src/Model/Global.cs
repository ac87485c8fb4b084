/*
 * Holds application-wide state in static fields shared by dialogs and the monitor database, plus a
 * helper that loads the common window icon.
 */
using System;

using System.Windows;
using System.Windows.Media.Imaging;


namespace XSpliteS.Model
{
    public class Global
    {
        /// <summary>
        /// Must be set before SetWindowIcon, SaveSceneDlg.switch_language or
        /// MonitorDatabase.loadMonitorDatabase run, since each builds a file path from it.
        /// </summary>
        public static string App_path;
        public static DevConnectionStatus devConnStatus = new DevConnectionStatus();

        public static bool connectStatus = false;
        public static bool devsStatus_isNormal = true;


        public static int selectedInputChannelId = 0;
        public static uint selectedDeviceId      = 1;
        public static bool selectedDeviceFlag      = false;

        public static int dropdownMonitorRotation = 0;
        
        /// <summary>
        /// addToDatabase passes these two names, not the entry's names, when it saves the monitors
        /// file.
        /// </summary>
        public static string dropdownManufacturer_name;
        public static string dropdownModel_name;

        /// <summary>
        /// MonitorDatabase.lookupMonitorEntry uses this ID to override a model's resolution and
        /// refresh rate.
        /// </summary>
        public static int dropdownResolutionId;

        public static bool bInit_ChangeResOK    = false;//init  bool value
        public static bool bLoadFileLayoutMode = false;

        public static bool bOpenWinFlag = false;
        public static Vec2 openWinLeftTopCorner = new Vec2();

        /// <summary>
        /// Names the language file that SaveSceneDlg reads, as &lt;lang&gt;.txt under
        /// Data/Language.
        /// </summary>
        public static string languageId;


        public static BitmapImage SetWindowIcon()
        {
            // Any exception raised while building the Uri or loading the image is written to the
            // console and becomes a null return, so callers must check for null.
            try
            {
                String str = XSpliteS.Model.Global.App_path + "/Data/app.ico";
                BitmapImage myBitmapImage = new BitmapImage(new Uri(str, UriKind.Absolute));
                return myBitmapImage;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// led 逻辑分屏个数
        /// </summary>
        public static int MaxLedScreenCount = 0;


        /// <summary>
        /// 自动连接设备
        /// </summary>
        public static bool bEnableAutoConnect = false;
        public static int try_to_time = 10;
        public static int time_interval = 20;

        public static bool bPlaying = false;


        /// <summary>
        /// Led Output need update flag
        /// </summary>
        public static bool LedOutput_dirty = false;


        /// <summary>
        /// 连屏模式新增
        /// </summary>
        public static bool configDevMode = false;
        public static uint LinedFromDevId = 0;



        
    }
}
