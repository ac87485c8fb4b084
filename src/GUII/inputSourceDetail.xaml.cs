using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Timers;
using XSpliteS.Model;
using XSpliteS.UContrl;
using XSpliteS.GUII.Dlg;

namespace XSpliteS.GUII
{
    /// <summary>
    /// InputSourceDetail.xaml 的交互逻辑
    /// </summary>
    public partial class InputSourceDetail : UserControl
    {
        private System.Timers.Timer m_update_window_value_timer = null;
        private List<double> m_window_left_vec = new List<double>();
        private List<double> m_window_top_vec = new List<double>();
        private List<double> m_window_width_vec = new List<double>();
        private List<double> m_window_height_vec = new List<double>();
        public InputSourceDetail()
        {
            InitializeComponent();
            InitUpdateWindowValueTimer();
            switch_language(Global.languageId);
            selected_monitor_region_left.setValue(0.0);
            selected_monitor_region_top.setValue(0.0);
        }

        private void InitUpdateWindowValueTimer()
        {
            if (m_update_window_value_timer == null)
            {
                m_update_window_value_timer = new System.Timers.Timer(100);
                m_update_window_value_timer.Elapsed += new ElapsedEventHandler(update_valid_timer_Elapsed);
                m_update_window_value_timer.AutoReset = true;
            }
            m_update_window_value_timer.Enabled = true;
        }

        private bool checkPreSend()
        {
            return false;
        }

      
        private void selected_monitor_region_left_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (gui.selectedInput == null) return;
                TextBox aa = sender as TextBox;
                string value1=aa.Text;
                if (value1.Length > 0)
                {
                    value1 = value1.Trim(new char[] { 'm' });
                    value1 = value1.Trim();
                    char[] splitChar = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    string[] strs = value1.Split(splitChar);
                    if ((strs[0].Contains('-')))
                    {
                        strs[0] = strs[0].Trim(new char[] { '-' });
                    }
  
                    if (strs[0].Length > 6)
                    {
                        string tip = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Window_Left_Error);
                        TipDlg dialog = new TipDlg();
                        dialog.SetInfor(tip);
                        dialog.Activate();
                        dialog.Focus();
                        dialog.ShowDialog();
                        return;
                    }
                }

                gui.WallView_.checkPreSend1();
                uint devId = gui.selectedInput.devId;
                uint WinId = gui.selectedInput.WinId;
                int SourceId = (int)gui.selectedInput.InputChannelId;
                double left = selected_monitor_region_left.getValue();
                double top = selected_monitor_region_top.getValue();
                double width = gui.selectedInput.width;
                double height = gui.selectedInput.height;
                left = utility.control_decimal_value(left, 2);
                top = utility.control_decimal_value(top, 2);
                width = utility.control_decimal_value(width, 2);
                height = utility.control_decimal_value(height, 2);
                Vec2 pos = gui.selectedInput.position;
                pos.x = left + width / 2.0;
                gui.selectedInput.position = pos;

                gui.redrawCanvas();
                update_SmartWindowPos(devId, WinId, SourceId, left, 0.0 - top, width, height);
            }
        }

        private void selected_monitor_region_top_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (gui.selectedInput == null) return;
                TextBox aa = sender as TextBox;
                string value1 = aa.Text;
                if (value1.Length > 0)
                {
                    value1 = value1.Trim(new char[] { 'm' });
                    value1 = value1.Trim();
                    char[] splitChar = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    string[] strs = value1.Split(splitChar);
                    if ((strs[0].Contains('-')))
                    {
                        strs[0] = strs[0].Trim(new char[] { '-' });
                    }

                    if (strs[0].Length > 6)
                    {
                        string tip = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Window_Top_Error);
                        TipDlg dialog = new TipDlg();
                        dialog.SetInfor(tip);
                        dialog.Activate();
                        dialog.Focus();
                        dialog.ShowDialog();
                        return;
                    }
                }

                gui.WallView_.checkPreSend1();
                uint devId = gui.selectedInput.devId;
                uint WinId = gui.selectedInput.WinId;
                int SourceId = (int)gui.selectedInput.InputChannelId;
                double left = selected_monitor_region_left.getValue();
                double top = selected_monitor_region_top.getValue();
                double width = gui.selectedInput.width;
                double height = gui.selectedInput.height;
                Vec2 pos = gui.selectedInput.position;
                pos.y = height - (top + height / 2.0);
                gui.selectedInput.position = pos;

                gui.redrawCanvas();
                update_SmartWindowPos(devId, WinId, SourceId, left, 0.0 - top, width, height);
            }
        }

        private void selected_monitor_region_width_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (gui.selectedInput == null) return;
                TextBox aa = sender as TextBox;
                string value1 = aa.Text;
                if (value1.Length > 0)
                {
                    value1 = value1.Trim(new char[] { 'm' });
                    value1 = value1.Trim();
                    char[] splitChar = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    string[] strs = value1.Split(splitChar);
                    if ((strs[0].Contains('-')))
                    {
                        strs[0] = strs[0].Trim(new char[] { '-' });
                    }

                    if (strs[0].Length > 6)
                    {
                        string tip = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Window_Width_Error);
                        TipDlg dialog = new TipDlg();
                        dialog.SetInfor(tip);
                        dialog.Activate();
                        dialog.Focus();
                        dialog.ShowDialog();
                        return;
                    }
                }
                gui.WallView_.checkPreSend1();
                uint devId = gui.selectedInput.devId;
                uint WinId = gui.selectedInput.WinId;
                int SourceId = (int)gui.selectedInput.InputChannelId;
                double left = selected_monitor_region_left.getValue();
                double top = selected_monitor_region_top.getValue();
                double width = selected_monitor_region_width.getValue();
                if (width > 10.0)
                {
                    if (gui.maintainAspectRatio == false)
                    {
                        double height = gui.selectedInput.height;
                        Vec2 pos = gui.selectedInput.position;
                        Vec2 pos1 = pos;
                        double width1 = gui.selectedInput.width;
                        pos1.x = pos1.x + (width - width1) / 2.0;
                        gui.selectedInput.position = pos1;
                        gui.selectedInput.width = width;
                        gui.redrawCanvas();
                        update_SmartWindowPos(devId, WinId, SourceId, left, 0.0 - top, width, height);
                    }
                    else
                    {
                        Vec2 pos = gui.selectedInput.position;
                        Vec2 pos1 = pos;
                        double fitHeight = ((double)gui.selectedInput.resolutionHeight) * 1.0 /
                            ((double)gui.selectedInput.resolutionWidth) * width;

                        double height = gui.selectedInput.width;
                        double width1 = gui.selectedInput.height;
                        pos1.x = pos1.x + (width - height) / 2.0;
                        pos1.y = pos1.y + (fitHeight - width1) / 2.0;
                        gui.selectedInput.position = pos1;
                        gui.selectedInput.width = width;
                        gui.selectedInput.height = fitHeight;
                        gui.redrawCanvas();
                        update_SmartWindowPos(devId, WinId, SourceId, left, 0.0 - top, width, fitHeight);
                        selected_monitor_region_height.setValue(fitHeight);
                    }
                }
            }
        }

        private void selected_monitor_region_height_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (gui.selectedInput == null) return;
                TextBox aa = sender as TextBox;
                string value1 = aa.Text;
                if (value1.Length > 0)
                {
                    value1 = value1.Trim(new char[] { 'm' });
                    value1 = value1.Trim();
                    char[] splitChar = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();
                    string[] strs = value1.Split(splitChar);
                    if ((strs[0].Contains('-')))
                    {
                        strs[0] = strs[0].Trim(new char[] { '-' });
                    }

                    if (strs[0].Length > 6)
                    {
                        string tip = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Window_Height_Error);
                        TipDlg dialog = new TipDlg();
                        dialog.SetInfor(tip);
                        dialog.Activate();
                        dialog.Focus();
                        dialog.ShowDialog();
                        return;
                    }
                }
                gui.WallView_.checkPreSend1();
                uint devId = gui.selectedInput.devId;
                uint WinId = gui.selectedInput.WinId;
                int SourceId = (int)gui.selectedInput.InputChannelId;
                double left = selected_monitor_region_left.getValue();
                double top = selected_monitor_region_top.getValue();
                double height = selected_monitor_region_height.getValue();
                if (height > 10.0)
                {
                    if (gui.maintainAspectRatio == false)
                    {
                        Vec2 pos = gui.selectedInput.position;
                        Vec2 pos1 = pos;
                        double width = gui.selectedInput.width;
                        double height1 = gui.selectedInput.height;
                        pos1.y = pos1.y + (height - height1) / 2.0;
                        gui.selectedInput.position = pos1;
                        gui.selectedInput.height = height;
                        gui.redrawCanvas();
                        update_SmartWindowPos(devId, WinId, SourceId, left, 0.0 - top, width, height);
                    }
                    else
                    {
                        Vec2 pos = gui.selectedInput.position;
                        Vec2 pos1 = pos;
                        double fitHeight = ((double)gui.selectedInput.resolutionWidth) * 1.0 /
                            ((double)gui.selectedInput.resolutionHeight) * height;

                        double width = gui.selectedInput.height;
                        double height1 = gui.selectedInput.width;
                        pos1.y = pos1.y + (height - width) / 2.0;
                        pos1.x = pos1.x + (fitHeight - height1) / 2.0;
                        gui.selectedInput.position = pos1;
                        gui.selectedInput.height = height;
                        gui.selectedInput.width = fitHeight;
                        gui.redrawCanvas();
                        update_SmartWindowPos(devId, WinId, SourceId, left, 0.0 - top, fitHeight, height);
                        selected_monitor_region_width.setValue(fitHeight);
                    }
                }
            }
        }

        private void update_valid_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new System.Threading.ThreadStart(() =>
                {
                    double dValue = 0;
                    int count = m_window_left_vec.Count;
                    if (count >= 1)
                    {
                        dValue = utility.control_decimal_value(m_window_left_vec[count - 1], 2);
                        selected_monitor_region_left.setValue(dValue);
                        m_window_left_vec.Clear();
                    }
                    count = m_window_top_vec.Count;
                    if (count >= 1)
                    {
                        dValue = utility.control_decimal_value(m_window_top_vec[count - 1], 2);
                        selected_monitor_region_top.setValue(dValue);
                        m_window_top_vec.Clear();
                    }
                    count = m_window_width_vec.Count;
                    if (count >= 1)
                    {
                        dValue = utility.control_decimal_value(m_window_width_vec[count - 1], 2);
                        selected_monitor_region_width.setValue(dValue);
                        m_window_width_vec.Clear();
                    }
                    count = m_window_height_vec.Count;
                    if (count >= 1)
                    {
                        dValue = utility.control_decimal_value(m_window_height_vec[count - 1], 2);
                        selected_monitor_region_height.setValue(dValue);
                        m_window_height_vec.Clear();
                    }
                }
            ));
        }
        
        public void updateWinIdDetail(Vec2 pos,double width,double height)
        {
            double left = pos.x - width / 2.0;
            double top = 0.0 - (pos.y - height / 2.0);
            left = utility.control_decimal_value(left, 2);
            top = utility.control_decimal_value(top, 2);
            m_window_left_vec.Add(left);
            m_window_top_vec.Add(top);
            m_window_width_vec.Add(width);
            m_window_height_vec.Add(height);
        }

        private void update_SmartWindowPos(uint devId, uint WinId, int SourceId, double left, double top, double width, double height)
        {
            SeldeNexSDK skSDK = SeldeNexSDK.GetInst();
            SMART_WINCONTEXT pWinContext = new SMART_WINCONTEXT();
            pWinContext.devId = devId;
            pWinContext.WinId = WinId;
            pWinContext.SourceId = SourceId;
            pWinContext.win_full = 0;
            for (int i = 0; i < gui.displayWall.monitors.Count; i++)
            {
                if (gui.displayWall.monitors[i].devId == devId)
                {
                    pWinContext.pix_hsize_h = (int)(gui.displayWall.monitors[i].dotPitch * 100.0);
                    pWinContext.pix_hsize_l = 0;
                    pWinContext.pix_vsize_h = pWinContext.pix_hsize_h;
                    pWinContext.pix_vsize_l = 0;
                }
            }

            pWinContext.win_hstart = left;
            pWinContext.win_hend = left + width;
            pWinContext.win_vstart = top;
            pWinContext.win_vend = top + height;
            gui.WallView_.checkPreSend2(pWinContext);
        }

        private void deleteWindowClick(object sender, RoutedEventArgs e)
        {
            gui.gui_.InputSourcePanel.deleteInput();
        }

        //描述 切换语言
        public void switch_language(string lang)
        {
            string value;
            string src_filename = Global.App_path + "/Data/Language/" + lang + ".txt";
            value = UtilityDll.ReadIniData("input_detail", "label_left", "", src_filename);
            label_left.Content = value;
            value = UtilityDll.ReadIniData("input_detail", "label_top", "", src_filename);
            label_top.Content = value;
            value = UtilityDll.ReadIniData("input_detail", "label_width", "", src_filename);
            label_width.Content = value;
            value = UtilityDll.ReadIniData("input_detail", "label_height", "", src_filename);
            label_height.Content = value;
            value = UtilityDll.ReadIniData("input_detail", "btn_delWin", "", src_filename);
            deleteWindow.Content = value;

            value = UtilityDll.ReadIniData("Edit_Tip", "Tip", "", src_filename);
            width_tip.Text = value;
            height_tip.Text = value;
            top_tip.Text = value;
            left_tip.Text = value;
        }

        public void ShowController(bool bShow)
        {
            Visibility vv = Visibility.Visible;
            if (bShow)
            {
                vv = Visibility.Visible;
            }
            else
            {
                vv = Visibility.Hidden;
            }

            width_tip.Visibility = vv;
            height_tip.Visibility = vv;
            top_tip.Visibility = vv;
            left_tip.Visibility = vv;

            label_left.Visibility = vv;
            label_top.Visibility = vv;
            label_width.Visibility = vv;
            label_height.Visibility = vv;

            selected_monitor_region_left.Visibility = vv;
            selected_monitor_region_top.Visibility = vv;
            selected_monitor_region_width.Visibility = vv;
            selected_monitor_region_height.Visibility = vv;
            deleteWindow.Visibility = vv;
        }
    }
}
