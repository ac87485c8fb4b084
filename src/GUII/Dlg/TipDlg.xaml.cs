/*
 * Shows a modal tip dialog whose message is passed in through SetInfor and copied into the
 * Information text block each time the window activates, so the text can be set after construction
 * but before ShowDialog. The OK and Cancel buttons set DialogResult to true or false, which closes
 * a dialog opened with ShowDialog. The button captions and the title are read from the language
 * file picked by Global.languageId.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// TipDlg.xaml 的交互逻辑
    /// </summary>
    public partial class TipDlg : Window
    {
        private string m_string_tip;
       
        public void SetInfor(string infor)
        {
            m_string_tip = infor;
        }
        public TipDlg()
        {
            InitializeComponent(); 

            switch_language(Global.languageId); 

        }

        private void button_ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void button_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Runs on every activation, so a SetInfor call made while the dialog is open shows up
            // only the next time the window is activated.
            Information.Text = m_string_tip;

        }


        private void switch_language(string lang)
        {
            string tmp;
            // Keys missing from the language file yield the empty default, which leaves that
            // caption blank.
            string language_file_name = Global.App_path + "/Data/Language/"+ lang + ".txt";

            tmp = UtilityDll.ReadIniData("TipDlg", "apply", "", language_file_name);
            button_ok.Content = tmp;

            tmp = UtilityDll.ReadIniData("TipDlg", "cancel", "", language_file_name);
            button_cancel.Content = tmp;

            this.Title = UtilityDll.ReadIniData("app", "title", "", language_file_name);

            if (Global.SetWindowIcon() != null)
            {
                this.Icon = (ImageSource)Global.SetWindowIcon();
            }
        }
    }
}
