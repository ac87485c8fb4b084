/*
 * Lists the layout files in the application's Layout folder and lets the user pick one to load or
 * delete several at once. The constructor sets captions from the language file and fills the list
 * box through getLayoutFile. The OK button stores the chosen item's name and closes the dialog,
 * and the caller then reads it with GetSelectedLayoutName. Deletion passes each selected name to
 * deleteFile and then rebuilds the list from disk.
 */
using System.Windows;
using System.IO;
using System.Collections.Generic;
using XSpliteS.Model;
using System;
using System.Windows.Controls;


namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// Interaction logic for loadlayout.xaml
    /// </summary>
    public partial class LoadLayout : Window
    {
        /// <summary>
        /// Stays null until OK is pressed with an item selected, so GetSelectedLayoutName returns
        /// null after Cancel or after the window is closed.
        /// </summary>
        private string m_layoutName;
        public LoadLayout()
        {
            InitializeComponent();
            // Extended selection lets Delete act on several items at once; OK still uses only
            // SelectedItem, which is the first item selected.
            listBoxLayout.SelectionMode = SelectionMode.Extended;
            switch_language(Global.languageId);
            getLayoutFile();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // With nothing selected the click does nothing and the dialog stays open. Setting
            // DialogResult closes a window shown with ShowDialog and makes ShowDialog return true.
            if (listBoxLayout.SelectedIndex >= 0)
            {
                LayoutFileItem item = (LayoutFileItem)listBoxLayout.SelectedItem;
                m_layoutName = item.Name;
                this.DialogResult = true;
            }
        }
        /// <summary>
        /// Scans Layout for an .xml file whose name contains layoutName, then deletes
        /// Layout\layoutName. It stops at the first match.
        /// </summary>
        private void deleteFile(string layoutName)
        {
            string path = Global.App_path + "\\Layout";
            DirectoryInfo dirf = new DirectoryInfo(path);
            if (dirf.Exists)
            {
                FileInfo[] files = dirf.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    string name = files[i].Name;
                    // Here a name only has to contain ".xml" somewhere, which is a looser test
                    // than the suffix check in getLayoutFile.
                    if (name.Contains(".xml"))
                    {
                        if (name.Contains(layoutName))
                        {
                            // The deleted path is built from layoutName itself, not from the
                            // matched file's name, so only a file named exactly layoutName is
                            // removed.
                            string path1 = path + "\\" + layoutName;
                            File.Delete(path1);
                            return;
                        }
                    }
                }
            }
        }

        private void getLayoutFile()
        {
            string path = Global.App_path+"\\Layout";
            DirectoryInfo dirf = new DirectoryInfo(path);
            if (dirf.Exists)
            {
                FileInfo[] files = dirf.GetFiles();
                List<LayoutFileItem> layoutFiles = new List<LayoutFileItem>();
                // i counts every file in the folder, so the numbers given to LayoutFileItem skip
                // the positions of files that are filtered out.
                for (int i = 0; i < files.Length; i++)
                {
                    string name = files[i].Name;
                    if (name.Contains(".xml"))
                    {
                        // IndexOf finds the first ".xml", so a name is listed only when that first
                        // occurrence ends it. "a.xml" has index 1, and 1 + 4 = 5 equals its
                        // length. "a.xml.bak" (5 vs 9) and "a.xml.xml" are skipped. The test is
                        // case-sensitive, so "A.XML" is skipped too.
                        int index = name.IndexOf(".xml");
                        if (index+4==name.Length)
                            layoutFiles.Add(new LayoutFileItem(i, name));
                    }
                }
                // A new list replaces ItemsSource, so the list box shows fresh contents after a
                // delete; if the folder is missing, the previous items stay.
                listBoxLayout.ItemsSource = layoutFiles;
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        public string GetSelectedLayoutName()
        {
            return m_layoutName;
        }
        public void switch_language(string lang)
        {
            string strValue;
            // Captions come from section LoadLayout of Data/Language/<lang>.txt; the empty default
            // leaves a button or the title blank when a key is missing.
            string filename = Global.App_path + "/Data/Language/" + lang + ".txt";
            strValue = UtilityDll.ReadIniData("LoadLayout", "apply", "", filename);//这里将方法返回的值赋值给接受它的字符串类型变量strvalue
            buttonOK.Content = strValue;

            strValue = UtilityDll.ReadIniData("LoadLayout", "cancel", "", filename);//这里将方法返回的值赋值给接受它的字符串类型变量strvalue
            buttonCancel.Content = strValue;

            strValue = UtilityDll.ReadIniData("LoadLayout", "delete", "", filename);//这里将方法返回的值赋值给接受它的字符串类型变量strvalue
            buttonDelete.Content = strValue;

            strValue = UtilityDll.ReadIniData("LoadLayout", "Title", "", filename);//这里将方法返回的值赋值给接受它的字符串类型变量strvalue
            this.Title = strValue;
            // The icon is only replaced when SetWindowIcon returns one, so a null result keeps the
            // window's default icon.
            if (Global.SetWindowIcon() != null)
                Icon = Global.SetWindowIcon();
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // A file that cannot be deleted is skipped; the others are deleted, the list is
            // refreshed and the first error is shown.
            string error = null;
            try
            {
                // getLayoutFile runs after the loop, so replacing ItemsSource never alters
                // SelectedItems while they are being enumerated.
                foreach (LayoutFileItem item in listBoxLayout.SelectedItems)
                {
                    System.Console.WriteLine(item.Name);
                    try
                    {
                        deleteFile(item.Name);
                    }
                    catch (Exception ex)
                    {
                        if (error == null)
                            error = ex.Message;
                    }
                }
                getLayoutFile();
            }
            catch (Exception ex)
            {
                // Failures outside a single delete, such as in the refresh, are only written to
                // the console and are not shown to the user.
                System.Console.WriteLine(ex.Message);
            }
            if (error != null)
                MessageBox.Show(error, Title);
        }
    }
}
