/*
 * Shows ResolutionFile's resolution list and builds a PIXEL_INFO from the text boxes. A new entry
 * is added only when its timing values fit together, and the selected entry is removed through its
 * Id. The two error messages are loaded with the captions in switch_language, which the
 * constructor calls before any button can be clicked.
 */
using System;
using System.Windows;
using XSpliteS.Model;
using PIXEL_INFO = XSpliteS.Model.ResolutionFile.PIXEL_INFO;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// 分辨率管理: lists the resolutions, adds a user-defined one and deletes a user-added one,
    /// through ResolutionFile (which writes StandResolution.ini).
    /// </summary>
    public partial class ResolutionDetail : Window
    {
        private string m_addError = "";
        private string m_deleteError = "";

        public ResolutionDetail()
        {
            InitializeComponent();
            switch_language(Global.languageId);
            resolutionList.ItemsSource = ResolutionFile.GetInst().GetResolutionList();
        }

        /// <summary>
        /// int.TryParse sets value to 0 when parsing fails, so blank or non-numeric text gives 0,
        /// not -1. That 0 fails the checks that need positive values but passes the front porch
        /// check (&gt;= 0).
        /// </summary>
        private static int GetValue(string text)
        {
            int value = -1;
            int.TryParse(text, out value);
            return value;
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            PIXEL_INFO pixel = new PIXEL_INFO();
            pixel.DE_LENGTH = GetValue(horPixels.Text);
            pixel.DE_HEIGHT = GetValue(verPixels.Text);
            pixel.PIXELREATE = GetValue(horTotal.Text);
            pixel.LINERATE = GetValue(verTotal.Text);
            pixel.H_FrontPorch = GetValue(horFrontPorch.Text);
            pixel.V_FrontPorch = GetValue(verFrontPorch.Text);
            pixel.HSYNCWIDTH = GetValue(horSyncWidth.Text);
            pixel.VSYNCWIDTH = GetValue(verSyncWidth.Text);
            pixel.HPOLARITY = GetValue(horPolarity.Text);
            pixel.VPOLARITY = GetValue(verPolarity.Text);
            pixel.RefreshRate = GetValue(refreshRate.Text);
            // A blank name leaves Name at whatever PIXEL_INFO starts with.
            if (textName.Text.Trim().Length > 0)
            {
                pixel.Name = textName.Text.Trim();
            }
            // PIXELREATE and LINERATE hold the totals read from horTotal and verTotal. Each total
            // must cover active + front porch + sync width. For example, 1920x1080 with totals
            // 2200/1125, porches 88/4 and syncs 44/5 passes, because 2200 >= 2052 and 1125 >=
            // 1089. Both polarities must be 0 or 1.
            bool valid = pixel.DE_LENGTH > 0 && pixel.DE_HEIGHT > 0 && pixel.RefreshRate > 0
                && pixel.PIXELREATE >= pixel.DE_LENGTH + pixel.H_FrontPorch + pixel.HSYNCWIDTH
                && pixel.LINERATE >= pixel.DE_HEIGHT + pixel.V_FrontPorch + pixel.VSYNCWIDTH
                && pixel.H_FrontPorch >= 0 && pixel.V_FrontPorch >= 0 && pixel.HSYNCWIDTH > 0 && pixel.VSYNCWIDTH > 0
                && (pixel.HPOLARITY == 0 || pixel.HPOLARITY == 1) && (pixel.VPOLARITY == 0 || pixel.VPOLARITY == 1);
            if (!valid)
            {
                MessageBox.Show(m_addError, Title);
                return;
            }
            // The entry that AddResolution returns becomes the list's selection.
            resolutionList.SelectedItem = ResolutionFile.GetInst().AddResolution(pixel);
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            PIXEL_INFO pixel = resolutionList.SelectedItem as PIXEL_INFO;
            // The same message covers two cases: nothing selected (or a selection that isn't a
            // PIXEL_INFO), and RemoveResolution returning false.
            if (pixel == null || !ResolutionFile.GetInst().RemoveResolution(pixel.Id))
            {
                MessageBox.Show(m_deleteError, Title);
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing always reports true; adds and deletes have already gone through
            // ResolutionFile.
            DialogResult = true;
        }

        public void switch_language(string lang)
        {
            string path = Global.App_path + "/Data/Language/" + lang + ".txt";
            Title = UtilityDll.ReadIniData("ResolutionDetail", "Title", "", path);
            labelName.Text = UtilityDll.ReadIniData("ResolutionDetail", "label_name", "", path);
            labelActive.Text = UtilityDll.ReadIniData("ResolutionDetail", "label_active", "", path);
            labelTotal.Text = UtilityDll.ReadIniData("ResolutionDetail", "label_total", "", path);
            labelFrontPorch.Text = UtilityDll.ReadIniData("ResolutionDetail", "label_front_porch", "", path);
            labelSyncWidth.Text = UtilityDll.ReadIniData("ResolutionDetail", "label_sync_width", "", path);
            labelPolarity.Text = UtilityDll.ReadIniData("ResolutionDetail", "label_polarity", "", path);
            labelRefresh.Text = UtilityDll.ReadIniData("ResolutionDetail", "label_refresh", "", path);
            buttonAdd.Content = UtilityDll.ReadIniData("ResolutionDetail", "btn_add", "", path);
            buttonDelete.Content = UtilityDll.ReadIniData("ResolutionDetail", "btn_delete", "", path);
            buttonClose.Content = UtilityDll.ReadIniData("ResolutionDetail", "btn_close", "", path);
            // These texts are kept for the message boxes of the add and delete handlers.
            m_addError = UtilityDll.ReadIniData("ResolutionDetail", "add_error", "", path);
            m_deleteError = UtilityDll.ReadIniData("ResolutionDetail", "delete_error", "", path);
            if (Global.SetWindowIcon() != null)
            {
                Icon = Global.SetWindowIcon();
            }
        }
    }
}
