/*
 * A modal WPF dialog for editing a channel name. The caller sets ChannelName, shows the dialog,
 * and reads ChannelName back when DialogResult is true. The constructor loads localized captions,
 * and the first activation copies ChannelName into the text box. Apply copies the box back and
 * closes with true; Cancel closes with false and leaves ChannelName unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// ModifyNameDlg.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyNameDlg : Window
    {
        /// <summary>
        /// Starts empty, so the text box shows nothing if the caller never sets ChannelName.
        /// </summary>
        private string m_channelName = "";

        public string ChannelName
        {
            get { return m_channelName; }
            set { m_channelName = value; }
        }

        void show_Data()
        {
            textChannelName.Text = m_channelName;
        }

        public ModifyNameDlg()
        {
            InitializeComponent();
            // Captions are chosen from Global.languageId once, at construction, so a later
            // language change needs another switch_language call.
            switch_language(Model.Global.languageId);
        }

        /// <summary>
        /// An empty string gives 0 and other text goes to int.Parse, e.g. "" -&gt; 0 and "12" -&gt;
        /// 12; non-numeric text makes int.Parse throw.
        /// </summary>
        private static int GetPropertyValue(string str_value)
        {
            int value = 0;
            if (str_value.Length > 0)
            {
                value = int.Parse(str_value);
            }
            return value;
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // Only Apply writes to m_channelName, so Cancel or closing the window keeps the
            // caller's value.
            m_channelName = this.textChannelName.Text;
            // Setting DialogResult on a window shown with ShowDialog also closes it.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void h_polarity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                int polarityValue = cb.SelectedIndex;
            }
        }

        private void v_polarity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                int polarityValue = cb.SelectedIndex;
            }
        }

        /// <summary>
        /// Fills the box from ChannelName on the first activation only, so an edit stays when the
        /// window regains focus.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            this.Activated -= Window_Activated;
            show_Data();
        }




        public void switch_language(String lang)
        {
            // 设置语言

            String message;
            // For lang "en" this is App_path + "/Data/Language/en.txt", read below under the
            // ModifyName section.
            String file_path = Global.App_path + "/Data/Language/" + lang + ".txt";

            message = UtilityDll.ReadIniData("ModifyName", "apply", "", file_path);
            this.Apply.Content = message;
            message = UtilityDll.ReadIniData("ModifyName", "cancel", "", file_path);
            this.Cancel.Content = message;
            message = UtilityDll.ReadIniData("ModifyName", "Title", "", file_path);
            this.Title = message;
            message = UtilityDll.ReadIniData("ModifyName", "label_name", "", file_path);
            this.label_name.Text = message;
            // Only a non-null icon replaces the window's current Icon.
            if (Global.SetWindowIcon() != null)
            {
                this.Icon = Global.SetWindowIcon();
            }

        }
    }
}
