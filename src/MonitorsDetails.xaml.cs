/*
 * A WPF user control that edits the monitors currently selected in the wall view reached through
 * the shared gui object, using position boxes, alignment toggles, a rotation angle, a mirror
 * checkbox and delete buttons. Each editing handler changes every monitor in
 * gui.WallView_.selectedMonitors and then calls gui.redrawCanvas. Most handlers then refresh the
 * position boxes from the last monitor in that list. The public update methods run the other way
 * and copy a monitor's state back into the controls. Captions come from a per-language text file
 * read by switch_language, which the constructor calls once after the controls exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;

using XSpliteS.Model;

namespace XSpliteS
{
    /// <summary>
    /// MonitorsDetails.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class MonitorsDetails : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// InitializeComponent has to run first, because every later step uses controls that it
        /// creates.
        /// </summary>
        public MonitorsDetails()
        {
            InitializeComponent();
            
            // Setting IsChecked to true on an unchecked toggle raises its Checked event in WPF.
            // The _Checked handlers in this class do nothing while gui.WallView_ is null or
            // nothing is selected.
            InitControlData();
            
            switch_language(Global.languageId);

            // Both position boxes start at zero until updateLocalPositionTextBox fills them from a
            // selected monitor.
            selected_monitor_y_local.setValue(0);
            selected_monitor_x_local.setValue(0);

            // With the input method off, keys typed into the position boxes arrive as plain key
            // presses rather than composed text, so the KeyDown handlers see them directly.
            InputMethodState state = InputMethodState.Off;

            InputMethod.SetPreferredImeState(selected_monitor_x_local, state);
            InputMethod.SetPreferredImeState(selected_monitor_y_local, state);


            // The angle box can be edited only when gui.version is 3. For any other version it
            // only shows the value written by updateLocalRotationTextBox or
            // updateLocalPositionTextBox.
            if (gui.version == 3) selected_monitor_angle_z_local.IsEditable = true;
            else selected_monitor_angle_z_local.IsEditable = false;
        }

        /// <summary>
        /// Sets the starting alignment toggles to left and bottom, with exactly one button checked
        /// in each group of three.
        /// </summary>
        private void InitControlData()//初始化数据
        {
            button_align_left.IsChecked = true;
            button_align_center.IsChecked = false;
            button_align_right.IsChecked = false;

            button_align_top.IsChecked = false;
            button_align_middle.IsChecked = false;
            button_align_bottom.IsChecked = true;

        }

        /// <summary>
        /// Removes all monitors and recentres the camera. Unlike DeleteMonitorAll_Click, it does
        /// not refresh the grid, reset m_currentAngle or redraw the canvas.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            gui.displayWall.removeMonitorAll();
            gui.WallView_.centreCamera();
        }
        
        /// <summary>
        /// Commits the horizontal position when Return is pressed. Any other key keeps e.Handled
        /// false, so the key goes on to the text box as normal typing.
        /// </summary>
        private void selected_monitor_x_local_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textbox = e.Source as TextBox;

            if (textbox != null)
            {
                string myString = textbox.Text;

                e.Handled = false;

                if (e.Key == Key.Return)
                {
                    // Marking Return as handled stops it from being routed any further after the
                    // value is committed.
                    e.Handled = true;

                    if (myString.Length > 0)
                    {

                       // Leading and trailing 'm' characters are removed first, and then
                       // whitespace, so "12.5m" becomes "12.5".
                       myString = myString.Trim(new Char[] { 'm' });
                       myString = myString.Trim();

                       // The split uses the current culture's decimal separator, so in a culture
                       // that uses a comma, "12,5" splits into "12" and "5".
                       char[] splitChars = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();

                       string[] str = myString.Split(splitChars);

                       // The sign is stripped only for this length check. For example, "-1234567"
                       // becomes "1234567", which is 7 characters, so the tip is shown.
                       if (str[0].Contains('-'))
                       {
                           str[0] = str[0].Trim(new Char[] { '-' });
                       }
                       // An integer part longer than 6 characters is rejected with a localized
                       // tip, and the monitor is left unmoved.
                       if (str[0].Length > 6)
                        {
                            string str_tip = XSpliteS.ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Wall_H_Pos_Error);
                            XSpliteS.GUII.Dlg.TipDlg tipDlg = new XSpliteS.GUII.Dlg.TipDlg();
                            tipDlg.SetInfor(str_tip);
                            tipDlg.Activate();
                            tipDlg.Focus();
                            tipDlg.ShowDialog();
                            return;
                        }

                       // The full trimmed text, including its sign and decimals, is passed as the
                       // horizontal value, with an empty string for the vertical one.
                       gui.WallView_.setMonitorPosition(myString, (String)"");
                    }

                }
            }
        }

        /// <summary>
        /// Does the same as the horizontal handler but commits the vertical position. It uses the
        /// vertical error text and passes the value as the second argument of setMonitorPosition.
        /// </summary>
        private void selected_monitor_y_local_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textbox = e.Source as TextBox;

            if (textbox != null)
            {
                string myString = textbox.Text;

                e.Handled = false;

                if (e.Key == Key.Return)
                {
                    e.Handled = true;

                    if (myString.Length > 0)
                    {
                       myString = myString.Trim(new Char[] { 'm' });
                       myString = myString.Trim();

                       char[] splitChars = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.ToCharArray();

                       string[] str = myString.Split(splitChars);

                       if (str[0].Contains('-'))
                       {
                           str[0] = str[0].Trim(new Char[] { '-' });
                       }

                       if (str[0].Length > 6)
                        {
                            string str_tip = XSpliteS.ErrorCode.GetCodeStringById(Global.languageId, (ErrorCode.ErrorStatusCode.ErrorCode_SET_Wall_V_Pos_Error));
                            XSpliteS.GUII.Dlg.TipDlg tipDlg = new XSpliteS.GUII.Dlg.TipDlg();
                            tipDlg.SetInfor(str_tip);
                            tipDlg.Activate();
                            tipDlg.Focus();
                            tipDlg.ShowDialog();
                            return;
                        }

                       gui.WallView_.setMonitorPosition((String)"", myString);
                    }

                }
            }

        }

        /// <summary>
        /// Applies left alignment to every selected monitor. The position boxes are then refreshed
        /// from the last selected monitor, because its anchor point depends on the new alignment.
        /// </summary>
        private void button_align_left_Click(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.horizontalAlign = HorizontalAlign.Left;
                }

                gui.redrawCanvas();

                // The last entry in selectedMonitors is the monitor whose values the position
                // boxes display after any change.
                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Applies right alignment to every selected monitor, then redraws and refreshes the boxes
        /// from the last selected monitor.
        /// </summary>
        private void button_align_right_Click(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.horizontalAlign = HorizontalAlign.Right;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Applies centre alignment to every selected monitor, then redraws and refreshes the boxes
        /// from the last selected monitor.
        /// </summary>
        private void button_align_center_Click(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.horizontalAlign = HorizontalAlign.Center;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Applies top alignment to every selected monitor, then redraws and refreshes the boxes
        /// from the last selected monitor.
        /// </summary>
        private void button_align_top_Click(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.verticalAlign = VerticalAlign.Top;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Applies middle alignment to every selected monitor, then redraws and refreshes the boxes
        /// from the last selected monitor.
        /// </summary>
        private void button_align_middle_Click(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.verticalAlign = VerticalAlign.Middle;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Applies bottom alignment to every selected monitor, then redraws and refreshes the boxes
        /// from the last selected monitor.
        /// </summary>
        private void button_align_bottom_Click(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.verticalAlign = VerticalAlign.Bottom;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Rotates the selection by the angle typed in the angle box. A bad value shows a localized
        /// tip dialog and returns before anything changes.
        /// </summary>
        private void RzCW_Click(object sender, RoutedEventArgs e)
        {
            String str_tip;
            String rotatorInput = selected_monitor_angle_z_local.Text;

            // isNumeric returns true for an empty string, so this check is the only thing that
            // rejects empty input.
            if (rotatorInput == "")
            {
                str_tip = XSpliteS.ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Angle_Empty);
                XSpliteS.GUII.Dlg.TipDlg tipDlg = new XSpliteS.GUII.Dlg.TipDlg();
                tipDlg.SetInfor(str_tip);
                tipDlg.Activate();
                tipDlg.Focus();
                tipDlg.ShowDialog();
                return;
            }
            if (!isNumeric(rotatorInput))
            {
                str_tip = XSpliteS.ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Angle_Error);
                XSpliteS.GUII.Dlg.TipDlg tipDlg = new XSpliteS.GUII.Dlg.TipDlg();
                tipDlg.SetInfor(str_tip);
                tipDlg.Activate();
                tipDlg.Focus();
                tipDlg.ShowDialog();
                return;
            }
            // isNumeric has accepted only the digits 0 to 9, so a sign or a decimal point never
            // reaches this line. Digits past the Int32 range read as 0, as values above 360 do.
            Int32 rotation;
            Int32.TryParse(rotatorInput, out rotation);

            // Any value from 0 to 360 passes through unchanged, and 361 or more becomes 0, so
            // "400" rotates by 0.
            if (rotation > 360)
                rotation = 0;

            gui.WallView_.rotateMonitor(rotation);

            gui.redrawCanvas();

        }


        /// <summary>
        /// Rotates in the opposite direction by passing the complement of the typed angle. For
        /// example, 90 becomes rotateMonitor(270), 0 becomes 360, and 360 becomes 0.
        /// </summary>
        private void RzCCW_Click(object sender, RoutedEventArgs e)
        {
            String str_tip;
            String rotatorInput = selected_monitor_angle_z_local.Text;

            if (rotatorInput == "")
            {
                str_tip = XSpliteS.ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Angle_Empty);
                XSpliteS.GUII.Dlg.TipDlg tipDlg = new XSpliteS.GUII.Dlg.TipDlg();
                tipDlg.SetInfor(str_tip);
                tipDlg.Activate();
                tipDlg.Focus();
                tipDlg.ShowDialog();
                return;
            }
            if (!isNumeric(rotatorInput))
            {
                str_tip = XSpliteS.ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Angle_Error);
                XSpliteS.GUII.Dlg.TipDlg tipDlg = new XSpliteS.GUII.Dlg.TipDlg();
                tipDlg.SetInfor(str_tip);
                tipDlg.Activate();
                tipDlg.Focus();
                tipDlg.ShowDialog();
                return;
            }
            // Digits past the Int32 range read as 0, as values above 360 do.
            Int32 rotation;
            Int32.TryParse(rotatorInput, out rotation);

            if (rotation > 360)
                rotation = 0;

            gui.WallView_.rotateMonitor(360-rotation);

            gui.redrawCanvas();
        }

        /// <summary>
        /// Copies one monitor's anchor point, rotation and mirror state into the controls. A null
        /// monitor leaves every control unchanged.
        /// </summary>
        public void updateLocalPositionTextBox(Monitor monitor)
        {
            if (monitor != null )
            {
                // The anchor point is taken for the monitor's own alignment, so the same monitor
                // shows different coordinates after its alignment changes.
                Vec2 anchorPoint = monitor.getAnchorPoint(monitor.horizontalAlign, monitor.verticalAlign);

                // Each coordinate is converted by utility.lengthToUnits and then passed to
                // utility.control_decimal_value with 2 before it is displayed.
                Double horizon_pos = utility.lengthToUnits(anchorPoint.x);
                horizon_pos = utility.control_decimal_value(horizon_pos, 2);
                
                selected_monitor_x_local.setValue(horizon_pos);
                Double vertical_pos = utility.lengthToUnits(anchorPoint.y);
                vertical_pos = utility.control_decimal_value(vertical_pos, 2);

                selected_monitor_y_local.setValue(vertical_pos);

                Int32 angle_z = monitor.rotation;
                // The rotation is shown as a whole number, which is the same form that RzCW_Click
                // and RzCCW_Click accept back.
                selected_monitor_angle_z_local.Text = (angle_z).ToString();

                Boolean mirrorMode = monitor.mirrorMode;

                if (mirrorMode) MirrorMode.IsChecked = true;
                else MirrorMode.IsChecked = false;

            }
        }

        /// <summary>
        /// Shows the rotation of the last selected monitor in the angle box. With an empty
        /// selection the box keeps its current text.
        /// </summary>
        public void updateLocalRotationTextBox()
        {
            if (gui.WallView_.selectedMonitors.Count > 0)
            {
                Int32 currentRotation = gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1].rotation;
                String selectedMonitorsRotation = currentRotation.ToString();

                selected_monitor_angle_z_local.Text = selectedMonitorsRotation;
            }
        }

        /// <summary>
        /// Sets each group of three alignment toggles to match the given monitor, with exactly one
        /// button checked per group. Nothing changes when the selection is empty or the monitor is
        /// null.
        /// </summary>
        public void updateAlignment(Monitor monitor)
        {
            if (gui.WallView_.selectedMonitors.Count > 0)
            {
                if (monitor != null)
                {
                    switch (monitor.horizontalAlign)
                    {
                        case HorizontalAlign.Left:
                            // Checking a button that was unchecked raises its Checked event, so
                            // the _Checked handlers below can run from here as well as from a user
                            // click.
                            button_align_left.IsChecked = true;
                            button_align_center.IsChecked = false;
                            button_align_right.IsChecked = false;
                            break;

                        case HorizontalAlign.Center:
                            button_align_left.IsChecked = false;
                            button_align_center.IsChecked = true;
                            button_align_right.IsChecked = false;
                            break;

                        case HorizontalAlign.Right:
                            button_align_left.IsChecked = false;
                            button_align_center.IsChecked = false;
                            button_align_right.IsChecked = true;
                            break;
                    }

                    switch (monitor.verticalAlign)
                    {
                        case VerticalAlign.Top:
                            button_align_top.IsChecked = true;
                            button_align_middle.IsChecked = false;
                            button_align_bottom.IsChecked = false;
                            break;

                        case VerticalAlign.Middle:
                            button_align_top.IsChecked = false;
                            button_align_middle.IsChecked = true;
                            button_align_bottom.IsChecked = false;
                            break;

                        case VerticalAlign.Bottom:
                            button_align_top.IsChecked = false;
                            button_align_middle.IsChecked = false;
                            button_align_bottom.IsChecked = true;
                            break;
                    }
                  
                }
            }
        }

        /// <summary>
        /// Does the same work as button_align_left_Click, but for the Checked event. It sets every
        /// selected monitor to left, redraws, and refreshes the boxes from the last selected
        /// monitor.
        /// </summary>
        private void button_align_left_Checked(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.horizontalAlign = HorizontalAlign.Left;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Checked-event counterpart of button_align_center_Click.
        /// </summary>
        private void button_align_center_Checked(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.horizontalAlign = HorizontalAlign.Center;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Checked-event counterpart of button_align_right_Click.
        /// </summary>
        private void button_align_right_Checked(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.horizontalAlign = HorizontalAlign.Right;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Checked-event counterpart of button_align_top_Click.
        /// </summary>
        private void button_align_top_Checked(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.verticalAlign = VerticalAlign.Top;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Checked-event counterpart of button_align_middle_Click.
        /// </summary>
        private void button_align_middle_Checked(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.verticalAlign = VerticalAlign.Middle;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Checked-event counterpart of button_align_bottom_Click.
        /// </summary>
        private void button_align_bottom_Checked(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null && gui.WallView_.selectedMonitors.Count > 0)
            {
                for (Int32 i = 0; i < gui.WallView_.selectedMonitors.Count; ++i)
                {
                    Monitor monitor = gui.WallView_.selectedMonitors[i];

                    monitor.verticalAlign = VerticalAlign.Bottom;
                }

                gui.redrawCanvas();

                updateLocalPositionTextBox(gui.WallView_.selectedMonitors[gui.WallView_.selectedMonitors.Count - 1]);
            }
        }

        /// <summary>
        /// Passes the checkbox state to mirrorMonitor and redraws. The handler returns without
        /// doing anything if the sender is not a CheckBox.
        /// </summary>
        private void MirrorMode_Click(object sender, RoutedEventArgs e)
        {
            CheckBox mirrorModeCB = sender as CheckBox;

            if (mirrorModeCB == null) return;

            // IsChecked is a nullable bool, so an indeterminate (null) state counts as false here.
            if (mirrorModeCB.IsChecked == true) gui.WallView_.mirrorMonitor(true);
            else gui.WallView_.mirrorMonitor(false);

            gui.redrawCanvas();
        }

        private void DeleteMonitor_Click(object sender, RoutedEventArgs e)
        {
            List <UInt32> monitorIDs = new List<UInt32>();

            // removeMonitor receives the empty list by ref. Each ID it holds afterwards is passed
            // to gui.Monitor_.UpdateSelectGrid before the canvas is redrawn.
            gui.WallView_.removeMonitor(ref monitorIDs);

            for (int k = 0; k < monitorIDs.Count; k++) 
                gui.Monitor_.UpdateSelectGrid(monitorIDs[k]);

            gui.redrawCanvas();

        }

        /// <summary>
        /// Clears every monitor from the wall, refreshes the whole grid, and resets
        /// gui.Monitor_.m_currentAngle to 0 before redrawing.
        /// </summary>
        private void DeleteMonitorAll_Click(object sender, RoutedEventArgs e)
        {
            gui.WallView_.removeMonitorAll();

            gui.Monitor_.UpdateAllGrid ();

            gui.Monitor_.m_currentAngle = 0;
            gui.redrawCanvas();
        }

        /// <summary>
        /// Loads the control captions for a language from
        /// Global.App_path/Data/Language/&lt;lang&gt;.txt, where lang is the file name without its
        /// extension.
        /// </summary>
        public void switch_language(String lang)
        {
            String path = Global.App_path + @"/Data/Language/" + lang + ".txt";
            String temp;

            // Every read passes "" as the default, so a key missing from the file leaves its
            // control with an empty caption.
            temp = UtilityDll.ReadIniData("output_detail", "h_pos", "", path);
            label_pos_x.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "v_pos", "", path);
            label_pos_y.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "v_align", "", path);
            v_align.Text = temp;

            temp = UtilityDll.ReadIniData("output_detail", "h_align", "", path);
            h_align.Text = temp;

            temp = UtilityDll.ReadIniData("output_detail", "Angle", "", path);
            label_angle.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "RotateSelectedMonitor", "", path);
            RzCW.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "mirror", "", path);
            MirrorMode.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "delMonitor", "", path);
            DeleteMonitor.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "delMonitors", "", path);
            DeleteMonitorAll.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "lable_h_pos_top", "", path);
            button_align_left.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "lable_h_pos_center", "", path);
            button_align_center.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "lable_h_pos_btm", "", path);
            button_align_right.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "lable_v_pos_top", "", path);
            button_align_top.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "lable_v_pos_center", "", path);
            button_align_middle.Content = temp;

            temp = UtilityDll.ReadIniData("output_detail", "lable_v_pos_btm", "", path);
            button_align_bottom.Content = temp;

            // Both position tip texts come from the same Edit_Tip/Tip key, so they always show the
            // same text.
            temp = UtilityDll.ReadIniData("Edit_Tip", "Tip", "", path);
            Hori_Pos_tip.Text = temp;            
            temp = UtilityDll.ReadIniData("Edit_Tip", "Tip", "", path);            
            Veri_Pos_tip.Text = temp;
        }
        /// <summary>
        /// Returns true only when every character is in the range '0' to '9'. "12a" and "-5" return
        /// false, an empty string returns true, and a null string throws on str.Length.
        /// </summary>
        public Boolean isNumeric(String str)
        {

            char[] newStrChar = new char[str.Length];

            newStrChar = str.ToCharArray();

            for (int i = 0; i < newStrChar.Length; i++)
            {
                if (newStrChar[i] > '9' || newStrChar[i] < '0')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
