/*
 * A dialog for choosing or typing a monitor manufacturer and model. The manufacturer combo is
 * filled from the shared MonitorDatabase instance. Picking a manufacturer that exactly matches a
 * list entry loads that manufacturer's models into the second combo. Apply closes the dialog only
 * when both texts are non-empty, and the caller then reads the trimmed texts through
 * GetFacturerAndModel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace XSpliteS.GUII.Dlg {
    public partial class NewBuildMenuFacturer : Window
    {


        public NewBuildMenuFacturer()
        {
            InitializeComponent();
            switch_language(Model.Global.languageId);

            comboFacturer.ItemsSource = null;
            Model.MonitorDatabase MonitorDb = Model.MonitorDatabase.getInstance();
            comboFacturer.ItemsSource = MonitorDb.getManufacturerList();

            // Items are shown by their manufacturer property and identified by ID. The model combo
            // below is bound the same way, using model and ID.
            comboFacturer.DisplayMemberPath = "manufacturer";
            comboFacturer.SelectedValuePath = "ID";

            comboFacturerModel.DisplayMemberPath = "model";
            comboFacturerModel.SelectedValuePath = "ID";
        }

        /// <summary>
        /// Indexes into a fresh copy of the list, so this relies on the combo items being in the
        /// same order. Only the first exact, case-sensitive match is selected. If there is no
        /// match, the current selection is left as it is.
        /// </summary>
        public void SetCurrentFacturer(string name) {
            var MonitorDb = Model.MonitorDatabase.getInstance().getManufacturerList();
            for (int i = 0; i < MonitorDb.Count; ++i) {
                if (MonitorDb[i].manufacturer == name) {
                    comboFacturer.SelectedIndex = i;
                    break;
                }
            }
        }


        /// <summary>
        /// The result is always false. The values come back only through the ref parameters, with
        /// surrounding whitespace removed.
        /// </summary>
        public bool GetFacturerAndModel(ref string FacturerName, ref string ModelName  )
        {
            FacturerName = comboFacturer.Text.Trim();
            ModelName = comboFacturerModel.Text.Trim();
            return false;
        }
        private void buttonApply_Click(object sender, RoutedEventArgs e)
        {
            string str_facturer = comboFacturer.Text;
            string str_model = comboFacturerModel.Text;
            // The lengths are tested before trimming, so a name made only of spaces passes here.
            // If either box is empty, DialogResult is not set and the dialog stays open.
            if (str_facturer.Length > 0 && str_model.Length > 0) {
                this.DialogResult = true;
            }
            return;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void comboFacturer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // During SelectionChanged the combo's Text can still hold the previous value. The
            // selected item's manufacturer is therefore preferred over Text whenever an item is
            // selected.
            var str_facturer = comboFacturer.Text;
            var item = comboFacturer.SelectedIndex;
            if (item!= -1){
                Facturer obj = comboFacturer.SelectedItem as Facturer;
                if (obj != null) str_facturer= obj.manufacturer;
            }
            var str_model = comboFacturerModel.Text;        // 用户输入的字符

            //++ 在列表中是否存在该厂商
            Model.MonitorDatabase MonitorDb = Model.MonitorDatabase.getInstance();
            var arr_facturers = MonitorDb.getManufacturerList();

            // The flag is inverted: true means not found, and it becomes false on a match. For
            // example, if "A" is in the list, the flag ends false and the models for "A" are
            // loaded.
            bool bFound = true;
            int numItems = arr_facturers.Count(); // 使用 LINQ 获取集合中的元素数量
            for ( int i=0; i<numItems; i++ )
            {
                var f = arr_facturers[i];
                if (f.manufacturer == str_facturer)
                {
                    bFound = false;
                    break;
                }
            }
            if (bFound ==false ) {
                var arr_models = MonitorDb.getManufacturerModelsList(str_facturer);
                comboFacturerModel.ItemsSource = arr_models;
            }
            else { comboFacturerModel.ItemsSource = null; }
          
            
        }

        // 语言配置数据
        public void switch_language(String lang) {
            String str;
            // The language file path is the application path, then /Data/Language/, then the
            // language id with a .txt extension.
            String language_cfg = Model.Global.App_path + "/Data/Language/" + lang + ".txt";

            // Each key defaults to an empty string, so a missing entry leaves that caption blank.
            str = UtilityDll.ReadIniData("NewBuildMenuFacturer", "Title", "", language_cfg);
            Title = str;
            str = UtilityDll.ReadIniData("NewBuildMenuFacturer", "buttonApply", "", language_cfg);
            this.buttonApply.Content = str;
            str = UtilityDll.ReadIniData("NewBuildMenuFacturer", "buttonCancel", "", language_cfg);
            this.buttonCancel.Content = str;
            str = UtilityDll.ReadIniData("NewBuildMenuFacturer", "labelFacturer", "", language_cfg);
            this.labelFacturer.Text = str;
            str = UtilityDll.ReadIniData("NewBuildMenuFacturer", "lableFacturerModel", "", language_cfg);
            this.labelFacturerModel.Text = str;
            {
                var bitmapImage = Model.Global.SetWindowIcon();
                // The window keeps its existing icon when no bitmap is returned.
                if (bitmapImage != null)
                    this.Icon = bitmapImage;
            }
        }
    }
}
