/*
 * A WPF dialog that picks the operating mode for one device. The constructor loads labels from a
 * language file and builds the five mode entries that feed the combo box. Call setMode before
 * showing the dialog, so it knows the device id and preselects the current mode. SetDevModeAnd can
 * then enable or disable the first four entries. Apply reads the chosen entry into m_deviceMode,
 * and when connected sends it through the SDK. getMode returns it to the caller afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// DeviceRealProperty.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceRealProperty : Window
    {
        /// <summary>
        /// switch_language must run before the ItemsSource assignment, because it is what fills
        /// m_ModelList.
        /// </summary>
        public DeviceRealProperty()
        {
            InitializeComponent();
            switch_language(Global.languageId);
            comboDeviceInputMode.ItemsSource = m_ModelList;
        }
        /// <summary>
        /// Indexes entries 0 to 3 directly, so it needs the four or more entries built by
        /// switch_language. The fifth entry (index 4) is never touched here.
        /// </summary>
        public void SetDevModeAnd(uint devId, uint nextDevId)
        {
            // A next device id of 0 leaves every one of the first four modes selectable.
            if (nextDevId == 0)
            {
                m_ModelList[0].IsEnabled = true;
                m_ModelList[1].IsEnabled = true;
                m_ModelList[2].IsEnabled = true;
                m_ModelList[3].IsEnabled = true;
            }
            else
            {
                RENTAREN_DEVICE_IP devIP = new RENTAREN_DEVICE_IP();
                List<uint> linedList = new List<uint>();
                EnumDeviceMode curDevMode = EnumDeviceMode.DeviceMode_MainDevice;
                EnumDeviceMode nextDevMode = EnumDeviceMode.DeviceMode_MainDevice;
                // The same devIP struct is reused: the lookup for devId below overwrites what this
                // call stored.
                if (SeldeNexModel.GetInst().GetDeviceIP(nextDevId, ref devIP))
                {
                    nextDevMode = (EnumDeviceMode)devIP.deviceMode;
                }
                SeldeNexSDK.GetInst().GetLinedDevicesList(devId, ref linedList);

                // If the lookup for devId fails, the IsEnabled flags keep whatever values they
                // already had.
                if (SeldeNexModel.GetInst().GetDeviceIP(devId, ref devIP))
                {
                    curDevMode = (EnumDeviceMode)devIP.deviceMode;
                    // Both branches give the same result: entry 0 (main device) is disabled and
                    // entries 1 to 3 are enabled.
                    switch (curDevMode)
                    {
                        case EnumDeviceMode.DeviceMode_MainDevice:
                            // 無法再下線
                            m_ModelList[0].IsEnabled = false; // mode 1
                            // 開放後面幾個Mode
                            m_ModelList[1].IsEnabled = true; // mode 2
                            m_ModelList[2].IsEnabled = true; // mode 3
                            m_ModelList[3].IsEnabled = true; // mode 4
                            break;
                        default:
                                m_ModelList[0].IsEnabled = false; // mode 1
                                m_ModelList[1].IsEnabled = true; // mode 2
                                m_ModelList[2].IsEnabled = true; // mode 3
                                m_ModelList[3].IsEnabled = true; // mode 4
                            break;
                    }
                }
            }
            comboDeviceInputMode.ItemsSource = m_ModelList;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return this value.
            this.DialogResult = false;
        }
        private  void ButtonRefreshRate_Click(object sender, RoutedEventArgs e)
        {
            // Only marks the click handled, so the routed event does not bubble further.
            e.Handled = true;
        }
        #region public methods
        /// <summary>
        /// Stores the device id used by Apply and selects the combo entry whose ModeId matches. For
        /// example, DeviceMode_Slave_GetCascade_TransferLocal selects index 2. An unmatched mode
        /// falls back to index 0, the main-device entry.
        /// </summary>
        public void setMode(uint devId, EnumDeviceMode devMode)
        {
            m_devId = devId;
            m_deviceMode = devMode;
            int selId = 0;
            for (int i = 0; i < m_ModelList.Count; i++)
            {
                if (m_ModelList[i].ModeId == devMode)
                {
                    selId = i;
                    break;
                }
            }
            comboDeviceInputMode.SelectedIndex = selId;
        }
        /// <summary>
        /// Returns the stored mode. It equals the setMode value unless Apply ran with a selected
        /// entry.
        /// </summary>
        public void getMode(ref EnumDeviceMode devMode)
        {
            devMode = m_deviceMode;
        }
        #endregion

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// switch_language
        /// </summary>
        private void switch_language(string lang)
        {
            string str;
            string filepath = Global.App_path + "/Data/Language/" + lang + ".txt";

            str = UtilityDll.ReadIniData("ModifyMode", "Title", "", filepath);
            this.Title = str;

            str = UtilityDll.ReadIniData("ModifyMode", "apply", "", filepath);
            this.buttonApply.Content = str;

            str = UtilityDll.ReadIniData("ModifyMode", "cancel", "", filepath);
            this.buttonCancel.Content = str;

            str = UtilityDll.ReadIniData("ModifyMode", "label_mode", "", filepath);
            this.labelDeviceMode.Text = str;

            str = UtilityDll.ReadIniData("ModifyMode", "btnRefresh", "Refresh", filepath);
            this.buttonRefreshRate.Content = str;

            str = UtilityDll.ReadIniData("DeviceModeData", "mode_1", "", filepath);
            // The order and ids 1 to 5 are relied on: SetDevModeAnd and setMode address entries by
            // position.
            m_ModelList.Add(new model_name(1, str, EnumDeviceMode.DeviceMode_MainDevice));

            str = UtilityDll.ReadIniData("DeviceModeData", "mode_2", "", filepath);
            m_ModelList.Add(new model_name(2, str, EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferLocal));
            str = UtilityDll.ReadIniData("DeviceModeData", "mode_3", "", filepath);
            m_ModelList.Add(new model_name(3, str, EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal));
            str = UtilityDll.ReadIniData("DeviceModeData", "mode_4", "", filepath);
            m_ModelList.Add(new model_name(4, str, EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferCascade));
            str = UtilityDll.ReadIniData("DeviceModeData", "mode_5", "", filepath);
            m_ModelList.Add(new model_name(5, str, EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade));

            // Keeps the default window icon when SetWindowIcon yields null.
            if (Global.SetWindowIcon() != null)
            {
                this.Icon = Global.SetWindowIcon();
            }
        }
        private void buttonApply_Click(object sender, RoutedEventArgs e)
        {
            SeldeNexSDK sdk = SeldeNexSDK.GetInst();
            int index = this.comboDeviceInputMode.SelectedIndex;
            model_name model = this.comboDeviceInputMode.SelectedItem as model_name;
            // With no selection, the mode passed to setMode stays in effect.
            if (model != null)
            {
                m_deviceMode = model.ModeId;
            }
            if (Global.connectStatus)
            {
                // When connected, the dialog closes with true only if the SDK accepts the mode. On
                // failure it stays open.
                if (sdk.SeldeNex_SetDeviceMode(m_devId, m_deviceMode) == true)
                {
                    this.DialogResult = true;
                }
            }
            else
            {
                // While disconnected, nothing is sent; the dialog just returns true so the caller
                // can read getMode.
                this.DialogResult = true;
            }
        }
        #region Attribute
        /// <summary>
        /// Default device id 1 until setMode supplies the real one.
        /// </summary>
        uint m_devId = 1;
        EnumDeviceMode m_deviceMode = 0;
        private List<model_name> m_ModelList = new List<model_name>();
        #endregion
    }
    #region ComboBox ItemSource
    /// <summary>
    /// Combo box item: a numeric ID, the display Name, the mode it stands for, and whether it is
    /// selectable. Setters raise no change notification.
    /// </summary>
    public class model_name  : object
    {
        /// <summary>
        /// The parameterless form leaves id_ at 0 and isEnabled_ false, unlike the full
        /// constructor, which enables the entry.
        /// </summary>
        public model_name()
        {
            name_ = "";
            mode_ = EnumDeviceMode.DeviceMode_MainDevice;
        }
        public model_name(int Id, string Name, EnumDeviceMode Mode)
        {
            id_ = Id;
            name_ = Name;
            mode_ = Mode;
            isEnabled_ = true;
        }
        public int ID
        {
            set
            {
                id_ = value;
            }
            get
            {
                return id_;
            }
        }
        public string Name
        {
            get
            { 
                return name_; 
            }
            set
            { 
                name_ = value; 
            }
        }
        public EnumDeviceMode ModeId
        {
            get
            { 
                return mode_; 
            }
            set
            { 
                mode_ = value; 
            }
        }
        public bool IsEnabled
        {
            get
            {
                return isEnabled_;
            }
            set
            {
                isEnabled_ = value;
            }
        }
        #region 成員
        private string name_;
        private EnumDeviceMode mode_;
        private int id_;
        private bool isEnabled_;
        #endregion
    }
    #endregion
}
