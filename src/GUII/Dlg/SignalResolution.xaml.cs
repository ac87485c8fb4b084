/*
 * A modal dialog that shows a horizontal-by-vertical resolution as text, takes its captions from
 * the language file, and reports OK or Cancel through DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// Interaction logic for SignalResolution.xaml
    /// </summary>
    public partial class SignalResolution : Window
    {
        public SignalResolution()
        {
            InitializeComponent();
            // Captions can only be set after InitializeComponent has created the named controls.
            switch_language(Model.Global.languageId);
        }

        /// <summary>
        /// Formats width, an uppercase X, then height, so 1920 and 1080 give "1920X1080". Callers
        /// set it after construction.
        /// </summary>
        public void SetResolution(uint resH, uint resV)
        {
            this.textBox_Resolution.Text = String.Format("{0}X{1}", resH, resV);
        }
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return that value.
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        public void switch_language(string lang)
        {
            string text;
            // Reads the SignalResolution section of the INI-style language file named by the id. A
            // missing key leaves that caption empty.
            string path = Model.Global.App_path + "/Data/Language/" + lang + ".txt";
            text = UtilityDll.ReadIniData("SignalResolution", "apply", "", path);
            buttonOK.Content = text;

            text = UtilityDll.ReadIniData("SignalResolution", "cancel", "", path);
            buttonCancel.Content = text;

            text = UtilityDll.ReadIniData("SignalResolution", "Title", "", path);
            this.Title = text;

            text = UtilityDll.ReadIniData("SignalResolution", "labelResolution", "", path);
            labelResolution.Text = text;
        }
    }//end of class
}//end f namespace
