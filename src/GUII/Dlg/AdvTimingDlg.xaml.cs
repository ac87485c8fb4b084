/*
 * Dialog for viewing and editing one display timing record: active size, sync widths, front
 * porches, totals, polarities and refresh rate. A caller seeds the shared field m_pixel with
 * loadPixel or loadRes, and Window_Activated copies it into the boxes each time the window gains
 * focus. Apply parses the boxes into a new record, stores it in m_pixel and sends it to all
 * devices through the SDK instance. getPixel then hands back m_pixel. Reset only refills the boxes
 * from the stored resolution table.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using XSpliteS.Model;
using PIXEL_INFO = XSpliteS.Model.ResolutionFile.PIXEL_INFO;

namespace XSpliteS.GUII.Dlg
{
    /// <summary>
    /// Interaction logic for AdvTimingDlg.xaml
    /// </summary>
    public partial class AdvTimingDlg : Window
    {

        /// <summary>
        /// Copies every field into its control; the total boxes show PIXELREATE and LINERATE, and
        /// the polarity numbers are used directly as combo box item positions.
        /// </summary>
        private void show_Data(PIXEL_INFO pixel)
        {
           
            horPixels.Text = pixel.DE_LENGTH.ToString();
            verPixels.Text = pixel.DE_HEIGHT.ToString();
            horSyncWidth.Text = pixel.HSYNCWIDTH.ToString();
            verSyncWidth.Text = pixel.VSYNCWIDTH.ToString();
            horFrontPorch.Text = pixel.H_FrontPorch.ToString();
            verFrontPorch.Text = pixel.V_FrontPorch.ToString();
            horTotalPixels.Text = pixel.PIXELREATE.ToString();
            verTotalPixels.Text = pixel.LINERATE.ToString();
            h_polarity.SelectedIndex = pixel.HPOLARITY;
            v_polarity.SelectedIndex = pixel.VPOLARITY;
            Frequency.Text = pixel.RefreshRate.ToString();
        }

        public AdvTimingDlg()
        {
            InitializeComponent();
            Title = "高级计时";
            // Runs after the fixed title above and assigns Title again from the language file,
            // along with every label and button caption.
            switch_language(Global.languageId);
        }

        /// <summary>
        /// The one record shared by the load methods, Apply, getPixel, activation and Reset; a
        /// fresh default record until a caller loads one.
        /// </summary>
        PIXEL_INFO m_pixel = new PIXEL_INFO();

        public void loadPixel(PIXEL_INFO vPixel)
        {
            m_pixel = vPixel;
        }

        public void loadRes(SMART_RESOLUTIONEX res)
        {
            PIXEL_INFO pixinfo = new PIXEL_INFO();
            // Transmit fills the new record from the resolution description before it becomes
            // m_pixel.
            pixinfo.Transmit(res);
            m_pixel = pixinfo;
        }
        /// <summary>
        /// Always returns true; vPixel receives the loaded record, or the last one built by Apply
        /// once Apply has run.
        /// </summary>
        public bool getPixel(ref PIXEL_INFO vPixel)
        {
            vPixel = m_pixel;
            return true;
        }

        /// <summary>
        /// Empty or non-numeric text gives 0, and null text throws on Length.
        /// </summary>
        private static int GetPropertyValue(string str_value)
        {
            int value = 0;

            if (str_value.Length > 0)
            {
                int.TryParse(str_value, out value);
            }

            return value;
        }

        private async void Apply_Click(object sender, RoutedEventArgs e)
        {

            PIXEL_INFO pixel = new PIXEL_INFO();

            // Carries the loaded record's Id into the edited one, so the edit keeps the identity
            // of the record it started from.
            pixel.Id = m_pixel.Id;
            // Each box goes through GetPropertyValue: "1920" gives 1920, while "" or "abc" gives
            // 0, and that 0 is stored and sent unchanged.
            pixel.PIXELREATE = GetPropertyValue(horTotalPixels.Text);
            pixel.LINERATE = GetPropertyValue(verTotalPixels.Text);
            pixel.DE_LENGTH = GetPropertyValue(horPixels.Text);
            pixel.DE_HEIGHT = GetPropertyValue(verPixels.Text);
            pixel.H_FrontPorch = GetPropertyValue(horFrontPorch.Text);
            pixel.V_FrontPorch = GetPropertyValue(verFrontPorch.Text);
            pixel.HSYNCWIDTH = GetPropertyValue(horSyncWidth.Text);
            pixel.VSYNCWIDTH = GetPropertyValue(verSyncWidth.Text);
            pixel.RefreshRate = GetPropertyValue(Frequency.Text);
            pixel.HPOLARITY = h_polarity.SelectedIndex;
            pixel.VPOLARITY = v_polarity.SelectedIndex;
            
            // m_pixel is updated before the device call, so getPixel returns the edited values
            // whether or not SeldeNex_SetAllDevicesResolution succeeds.
            m_pixel = pixel;

            SeldeNexSDK sdk = SeldeNexSDK.GetInst();

            bool bRtn = sdk.SeldeNex_SetAllDevicesResolution(pixel);  // 设置解析度

            // On failure the title stays as it is and no message is shown.
            if (bRtn)
            {
                string temp_title = Title;
                string str_sinfo = "";
                str_sinfo = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_RESOLUTION_OK);
                Title = str_sinfo;
                // The wait keeps the window responsive. An Apply pressed during it took the
                // message as its saved title, so it restores only a title still showing it.
                await System.Threading.Tasks.Task.Delay(1000);
                if (Title == str_sinfo)
                    Title = temp_title;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void h_polarity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            int index;
            if (comboBox != null)
            {
                index = comboBox.SelectedIndex;
            }
        }

        private void v_polarity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            int index;
            if (comboBox != null)
            {
                index = comboBox.SelectedIndex;
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Every activation, including a return from another window, reloads the boxes from
            // m_pixel, so unapplied edits and values shown by Reset are replaced.
            show_Data(m_pixel);
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            ResolutionFile resolution = ResolutionFile.GetInst();
            
            PIXEL_INFO pixel = new PIXEL_INFO();

            // Looks up the table by m_pixel's active width and height, not by the boxes' contents;
            // on a match only the boxes change, so getPixel and the next activation still use
            // m_pixel, and on no match nothing changes.
            if( resolution.GetResolutionById( m_pixel.DE_LENGTH, m_pixel.DE_HEIGHT, ref pixel) )
            {
                show_Data(pixel);
            }
        }

        public void switch_language(string lang)
        {
            string package;
          
            // For lang "en" this gives App_path + "/Data/Language/en.txt"; each read below takes
            // one key from that file's AdvTiming section.
            string language_pack =  Global.App_path + "/Data/Language/" + lang + ".txt";

            package = UtilityDll.ReadIniData("AdvTiming", "Title", "", language_pack);
            Title = package;

            package = UtilityDll.ReadIniData("AdvTiming", "total_pixsel", "", language_pack);
            label_total_pixel.Text = package;
            package = UtilityDll.ReadIniData("AdvTiming", "active_pixel", "", language_pack);
            label_active_pixel.Text = package;
            package = UtilityDll.ReadIniData("AdvTiming", "sync_width", "", language_pack);
            label_sync_width.Text = package;
            package = UtilityDll.ReadIniData("AdvTiming", "front_porch", "", language_pack);
            label_front_porch.Text = package;
            package = UtilityDll.ReadIniData("AdvTiming", "polarity", "", language_pack);
            label_polarity.Text = package;
            package = UtilityDll.ReadIniData("AdvTiming", "fresh_rate", "", language_pack);
            label_fresh_rate.Text = package;
            package = UtilityDll.ReadIniData("AdvTiming", "btn_apply", "", language_pack);
            Apply.Content = package;
            package = UtilityDll.ReadIniData("AdvTiming", "btn_exit", "", language_pack);
            Cancel.Content = package;
            package = UtilityDll.ReadIniData("AdvTiming", "btn_reset", "", language_pack);
            Reset.Content = package;

            package = UtilityDll.ReadIniData("AdvTiming", "horizontal", "", language_pack);
            label_horizontal.Text = package;
            package = UtilityDll.ReadIniData("AdvTiming", "vertical", "", language_pack);
            label_vertical.Text = package;

            // The icon is assigned only when SetWindowIcon returns something, and the value
            // assigned comes from a second call.
            if (XSpliteS.Model.Global.SetWindowIcon() != null)
            {
                Icon = XSpliteS.Model.Global.SetWindowIcon();
            }




        }


    }
}
