/*
 * Shows a modal dialog for naming a scene, with the scene ID displayed beside it. The caller fills
 * the fields through setSceneId, setSceneName and setType before showing it. Once OK has set
 * DialogResult to true, the caller reads the trimmed name with GetSceneName. The title, labels,
 * button captions and icon come from the language file chosen by Global.languageId.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// SaveSceneDlg.xaml 的交互逻辑
    /// </summary>
    public partial class SaveSceneDlg : Window
    {
        public SaveSceneDlg()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it writes to the named controls that that
            // call creates.
            this.switch_language(Global.languageId);
          
            // setType later toggles only IsEnabled, so the ID box stays read-only in both modes.
            textBoxID.IsEnabled = false;
            textBoxID.IsReadOnly = true;

        }

        #region multiple language  support
        public void switch_language(string lang)
        {
            string sectionKey;
            string iniFile = XSpliteS.Model.Global.App_path + "/Data/Language/" + lang + ".txt";



            sectionKey = UtilityDll.ReadIniData("SaveSceneDlg", "Title", "", iniFile);
            this.Title = sectionKey;

            sectionKey = UtilityDll.ReadIniData("SaveSceneDlg", "labelSceneId", "", iniFile);
            this.labelSceneId.Content = sectionKey;

            sectionKey = UtilityDll.ReadIniData("SaveSceneDlg", "labelSceneName", "", iniFile);
            this.labelSceneName.Content = sectionKey;


            sectionKey = UtilityDll.ReadIniData("SaveSceneDlg", "btn_apply", "", iniFile);
            this.button_ok.Content = sectionKey;

            sectionKey = UtilityDll.ReadIniData("SaveSceneDlg", "btn_cancel", "", iniFile);
            this.button_cancel.Content = sectionKey;

            // SetWindowIcon returns null when loading fails, which leaves the default icon in
            // place; the second call builds a fresh image rather than reusing the first.
            if (Global.SetWindowIcon() != null)
            {
                this.Icon = Global.SetWindowIcon();
            }
        }
        #endregion

        public void setType(bool bIsSave)
        {
            this.textBoxID.IsEnabled = bIsSave;
        }

        public void setSceneId(int nSceneId)
        {
            this.textBoxID.Text = nSceneId.ToString();
        }

        public void setSceneName(string strSceneName)
        {
            this.textBoxName.Text = strSceneName;
        }

        public string GetSceneName()
        {
            return this.textBoxName.Text.Trim().ToString();
        }

        private void button_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void button_ok_Click(object sender, RoutedEventArgs e)
        {
            // An empty or all-space name leaves DialogResult unset, so the dialog stays open.
            if (textBoxName.Text.Trim().Length > 0)
            {
                this.DialogResult = true;
            }
        }
    }
}
