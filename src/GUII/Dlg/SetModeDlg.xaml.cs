/*
 * Dialog that lets the user choose one of five device modes for a device and, when connected,
 * sends the choice to the device through the SeldeNex SDK. The caller passes the device id and
 * current mode with setMode before showing the window, and Window_Activated then selects the
 * matching combo item. On OK the selected index is turned back into a mode value, which getMode
 * hands to the caller after the dialog closes. Visible texts come from the language file at
 * construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// SetModeDlg.xaml 的交互逻辑
    /// </summary>
    public partial class SetModeDlg : Window
    {
        public SetModeDlg()
        {
            InitializeComponent();
            // Texts are loaded after InitializeComponent because the named controls only exist
            // once the XAML has been built.
            switch_language(Global.languageId);
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            SeldeNexSDK seldeNex = SeldeNexSDK.GetInst();
            // Combo indexes 0-4 follow the same order as in Window_Activated; any other index,
            // such as -1 with nothing selected, leaves m_DeviceMode at its previous value.
            int index = comboInputMode.SelectedIndex;
            if (index == 0)
            {
                m_DeviceMode = (int)EnumDeviceMode.DeviceMode_MainDevice;
            }
            else if (1 == index)
            {
                m_DeviceMode = (int)EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferLocal;
            }
            else if (2 == index)
            {
                m_DeviceMode = (int)EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal;
            }
            else if (3 == index)
            {
                m_DeviceMode = (int)EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferCascade;
            }
            else if (4 == index)
            {
                m_DeviceMode = (int)EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade;
            }
            // When connected, the dialog only closes if the SDK accepts the mode, so a failed call
            // keeps it open; offline, the choice is accepted locally and is readable through
            // getMode either way.
            if (Global.connectStatus)
            {
                if (seldeNex.SeldeNex_SetDeviceMode(m_devId, (EnumDeviceMode)m_DeviceMode))
                {
                    DialogResult = true;
                }
            }
            else
            {
                DialogResult = true;
            }
        }

        public void setMode(uint devId, int devMode)
        {
            m_devId = devId;
            m_DeviceMode = devMode;
        }

        public void getMode(ref int devMode)
        {
            devMode = m_DeviceMode;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Runs on every activation, not only the first, so each time the window regains focus
            // the combo is reset to the stored mode; the main-device mode and any unmatched value
            // select index 0.
            int mode = m_DeviceMode;
            if ((int)EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferLocal == mode)
            {
                comboInputMode.SelectedIndex = 1;
            }
            else if ((int)EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal == mode)
            {
                comboInputMode.SelectedIndex = 2;
            }
            else if ((int)EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferCascade == mode)
            {
                comboInputMode.SelectedIndex = 3;
            }
            else if ((int)EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade == mode)
            {
                comboInputMode.SelectedIndex = 4;
            }
            else
            {
                comboInputMode.SelectedIndex = 0;
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void switch_language(string lang)
        {
            // Each language is an INI-style text file named after the language id, under the
            // application's Data/Language folder.
            string fileName = Global.App_path + "/Data/Language/" + lang + ".txt";
            string retStr;
            retStr = UtilityDll.ReadIniData("ModifyMode", "Title", "", fileName);
            Title = retStr;
            retStr = UtilityDll.ReadIniData("ModifyMode", "apply", "", fileName);
            buttonOK.Content = retStr;
            retStr = UtilityDll.ReadIniData("ModifyMode", "cancel", "", fileName);
            buttonCancel.Content = retStr;
            retStr = UtilityDll.ReadIniData("ModifyMode", "label_mode", "", fileName);
            labelDeviceMode.Text = retStr;
            // Keys mode_1 to mode_5 fill the five combo items in order; an empty value keeps the
            // XAML text, whereas the title, buttons and label above are overwritten even with an
            // empty string.
            for (int i = 1; i <= 5; i++)
            {
                string key = "mode_" + i.ToString();
                retStr = UtilityDll.ReadIniData("DeviceModeData", key, "", fileName);
                if (retStr.Length > 0)
                {
                    if (1 == i)
                    {
                        device_mode_1.Content = retStr;
                    }
                    else if (2 == i)
                    {
                        device_mode_2.Content = retStr;
                    }
                    else if (3 == i)
                    {
                        device_mode_3.Content = retStr;
                    }
                    else if (4 == i)
                    {
                        device_mode_4.Content = retStr;
                    }
                    else if (5 == i)
                    {
                        device_mode_5.Content = retStr;
                    }
                }
            }
            if (Global.SetWindowIcon() != null)
            {
                this.Icon = Global.SetWindowIcon();
            }
        }
        private int m_DeviceMode;
        /// <summary>
        /// Stays 1 unless setMode supplies a device id before OK is pressed.
        /// </summary>
        private uint m_devId = 1;
    }
}
