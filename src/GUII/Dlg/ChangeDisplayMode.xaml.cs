/*
 * Lets the user choose HDMI or DVI output with two radio buttons. SetDisplayMode checks the button
 * that matches a given mode, and GetDisplayMode reads back whichever one is checked. OK closes the
 * dialog only when a mode is picked. switch_language fills in the captions and the icon from the
 * language file.
 */
using System;
using System.Windows;
using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// 输出显示模式 (HDMI or DVI) of the selected monitors. ShowDialog() is true only when a mode
    /// was chosen and confirmed.
    /// </summary>
    public partial class ChangeDisplayMode : Window
    {
        public ChangeDisplayMode()
        {
            InitializeComponent();
            switch_language(Global.languageId);
        }

        public void SetDisplayMode(DisplayMode mode)
        {
            // When mode is neither HDMI nor DVI, both buttons stay unchecked, so OK does nothing
            // until the user picks one.
            radioHDMI.IsChecked = (mode == DisplayMode.DisplayMode_HDMI);
            radioDVI.IsChecked = (mode == DisplayMode.DisplayMode_DVI);
        }

        public DisplayMode GetDisplayMode()
        {
            if (radioHDMI.IsChecked == true)
            {
                return DisplayMode.DisplayMode_HDMI;
            }
            if (radioDVI.IsChecked == true)
            {
                return DisplayMode.DisplayMode_DVI;
            }
            return DisplayMode.DisplayMode_None;
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // With no mode checked, DialogResult is never set and the window stays open.
            if (GetDisplayMode() != DisplayMode.DisplayMode_None)
            {
                DialogResult = true;
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public void switch_language(string lang)
        {
            // Captions come from section "ChangeDisplayMode" of Data/Language/<lang>.txt under the
            // app path.
            string path = Global.App_path + "/Data/Language/" + lang + ".txt";
            Title = UtilityDll.ReadIniData("ChangeDisplayMode", "Title", "", path);
            labelMode.Text = UtilityDll.ReadIniData("ChangeDisplayMode", "label_mode", "", path);
            buttonOK.Content = UtilityDll.ReadIniData("ChangeDisplayMode", "apply", "", path);
            buttonCancel.Content = UtilityDll.ReadIniData("ChangeDisplayMode", "cancel", "", path);
            // The icon is replaced only when a non-null one is returned.
            if (Global.SetWindowIcon() != null)
            {
                Icon = Global.SetWindowIcon();
            }
        }
    }
}
