/*
 * Shows the version data of devices as a fully expanded tree, built from the device input list of
 * the SeldeNexModel instance. The tree is rebound on every activation. After the refresh button it
 * is rebound only when QueryDevicesVersion reports success. The window title combines a localised
 * caption with the software version read from Data/version.txt.
 */
using System.Windows;
using System.Windows.Controls;
using XSpliteS.Model;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// Interaction logic for version.xaml
    /// </summary>
    public partial class VersionDlg : Window
    {
        public VersionDlg()
        {
            InitializeComponent();
            switch_language(Global.languageId);
        }

        private void Window_Activated(object sender, System.EventArgs e)
        {
            // Clearing ItemsSource first forces the tree to rebuild even when GetDeviceInputList
            // returns the same list object.
            version_signal_tree.ItemsSource = null;
            version_signal_tree.ItemsSource = SeldeNexModel.GetInst().GetDeviceInputList();
            ExpandTree(version_signal_tree);
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// The layout is brought up to date first, so the containers of items just bound or just
        /// expanded exist. ContainerFromItem returns null for items still not generated, and those
        /// are skipped.
        /// </summary>
        private void ExpandTree(ItemsControl control)
        {
            control.UpdateLayout();
            for (int i = 0; i < control.Items.Count; i++)
            {
                var c = control.ItemContainerGenerator.ContainerFromItem(control.Items[i]);
                // Each expanded item is recursed into, so nested levels open as well.
                if (c is TreeViewItem)
                {
                    ((TreeViewItem)c).IsExpanded = true;
                    ExpandTree(((TreeViewItem)c));
                }
            }
        }
        private void switch_language(string lang)
        {
            string strValue;
            string versionText;
            string show_text;
            string path = Global.App_path + "/Data/version.txt";
            versionText = UtilityDll.ReadIniData("setting", "version", "3.0.0.0", path);

            string filename = Global.App_path + "/Data/Language/" + lang + ".txt";
            show_text = UtilityDll.ReadIniData("VersionDlg", "versionTip", "Software Version:", filename);
            strValue = UtilityDll.ReadIniData("VersionDlg", "Title", "", filename);
            Title = strValue + "-[ " + show_text + versionText + " ]";

            strValue = UtilityDll.ReadIniData("VersionDlg", "btn_refresh", "", filename);
            buttonRefresh.Content = strValue;

            if (Global.SetWindowIcon() != null)
                Icon = Global.SetWindowIcon();
        }

        private void buttonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // If the query fails, the tree keeps what it showed before.
            if (SeldeNexModel.GetInst().QueryDevicesVersion())
            {
                version_signal_tree.ItemsSource = null;
                version_signal_tree.ItemsSource = SeldeNexModel.GetInst().GetDeviceInputList();
                ExpandTree(version_signal_tree);
            }
        }
    }
}
