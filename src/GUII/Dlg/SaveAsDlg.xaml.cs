/*
 * A modal dialog for choosing the name under which a layout is saved. The constructor fills an
 * editable combo box with the .xml files in the application's Layout folder, sets its text to a
 * timestamp so a fresh name is offered, and loads captions from the language file. The
 * text-changed handler removes characters that deleteIllegalChars rejects, and disables OK while
 * the name is empty. After ShowDialog returns true, the caller reads the typed or chosen name
 * through GetLayoutName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;

namespace XSpliteS.GUII.Dlg {
    /// <summary>
    /// Interaction logic for SaveAsDlg.xaml
    /// </summary>
    public partial class SaveAsDlg : Window {

        public SaveAsDlg() {
            InitializeComponent();
            // These paths are resolved by name at run time, so they must match the properties of
            // LayoutFileItem.
            comboxLayoutName.DisplayMemberPath = "RawName";
            comboxLayoutName.SelectedValuePath = "Id";
    
            switch_language(Model.Global.languageId);
            getLayoutFile();
            // Runs after the list is filled, so the editable text starts as a timestamp rather
            // than empty.
            make_data();
        }
        /// <summary>
        /// Returns the editable text, not the selected value, so a newly typed name is returned as
        /// is.
        /// </summary>
        public string GetLayoutName() {
            string layoutName = comboxLayoutName.Text;
            return layoutName;
        }
        private void make_data() {
           
           
            DateTime mydate = new DateTime();
            mydate = DateTime.Now;
            // Produces yyyyMMdd-HHmmss from local time with zero padding and a 24-hour clock; for
            // example, 9:05:02 in the morning gives the time part 090502.
            string datastr = string.Format("{0:D4}{1:D2}{2:D2}-{3:D2}{4:D2}{5:D2}",
                                            mydate.Year, mydate.Month,
                                            mydate.Day, mydate.Hour, mydate.Minute, mydate.Second);
            comboxLayoutName.Text = datastr;
        }
        public void switch_language(string lang) {

            string text;
            // Language files are INI-style texts under Data/Language, named by the language id.
            // Each caption comes from the SaveAs section, and a missing key yields an empty
            // caption.
            string path = Model.Global.App_path + "/Data/Language/" + lang + ".txt";


            text = UtilityDll.ReadIniData("SaveAs", "apply", "", path);
            buttonOK.Content = text;

            text = UtilityDll.ReadIniData("SaveAs", "cancel", "", path);
            buttonCancel.Content = text;

            text = UtilityDll.ReadIniData("SaveAs", "Title", "", path);
            Title = text;

            text = UtilityDll.ReadIniData("SaveAs", "labelLayoutName", "", path);
            labelLayoutName.Text = text;

            // The icon is replaced only when SetWindowIcon gives one, so the window keeps its
            // default icon otherwise.
            if (Model.Global.SetWindowIcon() != null)
            {
                this.Icon = Model.Global.SetWindowIcon();
            }
        }
        private void buttonOK_Click(object sender, RoutedEventArgs e) {

           // Setting DialogResult closes the modal window and makes ShowDialog return this value.
           DialogResult = true;
          
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        private void textLayoutName_TextChanged(object sender, TextChangedEventArgs e) {
            string layoutName = "";
            layoutName = this.comboxLayoutName.Text;
          
            // Cleaning on every change means pasted or typed forbidden characters disappear at
            // once.
            layoutName = deleteIllegalChars(layoutName);

            this.comboxLayoutName.Text = layoutName;


            e.Handled = true;
            // An empty name leaves OK disabled, so it cannot be confirmed through that button.
            if (layoutName.Length == 0) {
                buttonOK.IsEnabled = false;
            }
            else {
                buttonOK.IsEnabled = true;
            }
        }
        /// <summary>
        /// Removes * &lt; &gt; \ / : | ? and the dot, so "my.lay:out" becomes "mylayout" and a
        /// typed extension loses its dot.
        /// </summary>
        private string deleteIllegalChars(string layoutName) {

            if (layoutName.Contains('*')) {
                layoutName = layoutName.Replace("*", "");
            }
            if (layoutName.Contains('<')) {
                layoutName = layoutName.Replace("<", "");
            }
            if (layoutName.Contains('>')) {
                layoutName = layoutName.Replace(">", "");
            }
            if (layoutName.Contains('\\')) {
                layoutName = layoutName.Replace("\\", "");
            }
            if (layoutName.Contains('/')) {
                layoutName = layoutName.Replace("/", "");
            }
            if (layoutName.Contains(':')) {
                layoutName = layoutName.Replace(":", "");
            }
            if (layoutName.Contains('|')) {
                layoutName = layoutName.Replace("|", "");
            }
            if (layoutName.Contains('?')) {
                layoutName = layoutName.Replace("?", "");
            }
            if (layoutName.Contains('.')) {
                layoutName = layoutName.Replace(".", "");
            }

            return layoutName;
        }
        /// <summary>
        /// Lists names ending in a lowercase ".xml". Only the first ".xml" is tested, so
        /// "a.xml.xml" is skipped: its index 1 plus 4 is 5, not the length 9. Each item's id is its
        /// index in the full file list, so ids can skip numbers. A missing folder leaves
        /// ItemsSource unset.
        /// </summary>
        private void getLayoutFile() {
            string path = Model.Global.App_path + "\\Layout";
            DirectoryInfo directory = new DirectoryInfo(path);
            if (directory.Exists) {
                FileInfo[] fileArray = directory.GetFiles();
                List<LayoutFileItem> list = new List<LayoutFileItem>();
                for (int i = 0; i < fileArray.Length; i++) {
                    string filestring = fileArray[i].Name;
                    if (filestring.Contains(".xml")) {
                        int indexOf = filestring.IndexOf(".xml");
                        if ((indexOf + 4) == filestring.Length) {
                            list.Add(new LayoutFileItem(i, filestring));
                        }
                    }

                }
                comboxLayoutName.ItemsSource = list;
            }
        }

        private void comboxLayoutName_TextInput(object sender, TextCompositionEventArgs e) {
            // Writes a fixed marker to the console and does nothing else.
            Console.WriteLine("1111");
        }
    
      }//end class
}//end namespace
