/*
 * Main window code-behind that links the on-screen editor to the device layer. On load it builds
 * the shared views and panels into the static gui holder. It then sends mouse events either to the
 * devices view (in the ConfigureDevices state) or to the current wall view. The side buttons
 * switch gui.state and which panels are visible, and the language combo re-reads every label from
 * a per-language text file. Connect, disconnect, layout and update buttons drive the SeldeNexSDK
 * and SeldeNexModel singletons and set Global flags such as connectStatus, which other handlers
 * check before acting.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using XSpliteS.Commun;
using System.Diagnostics;
using XSpliteS.Model;
using XSpliteS.GUII;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

using XSpliteS.GUII.Dlg;

namespace XSpliteS
{
    /// <summary>
    /// GUI.xaml 的交互逻辑
    /// </summary>
    public partial class GUI : System.Windows.Window
    {
        /// <summary>
        /// Created lazily by buttonDeviceScene_Click and kept for the window's lifetime, so that
        /// language switches and Window_Unloaded can reach it. It stays null until the scene button
        /// is first pressed.
        /// </summary>
        private DeviceSceneDlg m_deviceSceneDlg;

        /// <summary>
        /// Localized prefix and suffix for the disconnection banner. switch_language fills them,
        /// and DeviceStatusProcessEvent joins them around a device address.
        /// </summary>
        private string mDeviceNameString = "";
        private string mDeviceDisconnected = "";
        /// <summary>
        /// switch_language runs here and again at the end of initialise, after the panels and views
        /// exist.
        /// </summary>
        public GUI()
        {
            InitializeComponent();
            // Set before anything else, because PointInCanvasWindows translates every cursor point
            // through gui.MainWindow.
            gui.MainWindow = this;
            InitControlData();
            switch_language(Global.languageId);
            // Devices is the starting panel, matching the ConfigureDevices state that initialise
            // requests.
            this.Option_DeviceButton.IsChecked = true;

            // The banner must start hidden, because DeviceStatusProcessEvent only fills in and
            // shows a new failure while the banner is hidden.
            disConnectionError.Visibility = Visibility.Hidden;
        }


        private void InitControlData()
        {
            // These lines only set the button visuals. Setting IsChecked in code does not raise
            // Click, so the wall view's snap and measurement settings change only through the
            // click handlers further down.
            this.button_snap_grid.IsChecked = false;
            this.button_snap_monitors.IsChecked = true;
            this.button_measurements.IsChecked = false;

        }
        /// <summary>
        /// Builds the shared gui objects through initialise, then lays out and centres the device
        /// display panel and redraws. The three numbers are passed unchanged to
        /// DevicesView.InitDisplayDevice.
        /// </summary>
        private void Monitors_Loaded(object sender, RoutedEventArgs e)
        {
            initialise();
            // DevicesView_ exists only if initialise reached that step, so the guard keeps a
            // partial start from failing here.
            if(gui.DevicesView_!=null)
            {
                gui.DevicesView_.InitDisplayDevice(1250, -500, 500);
                gui.DevicesView_.centreDevicesDisplayPanel();
                gui.redrawCanvas();
            }
            // The input-source controller stays hidden until the input panel is opened;
            // OpenWindowPanel_Click is the only place that shows it.
            InputSourceDetail_var.ShowController(false);
        }
        /// <summary>
        /// Receives an ActiveTaskThread as sender and may be called from a worker thread. Every UI
        /// change therefore goes through Dispatcher.Invoke, which blocks the caller until the UI
        /// thread has run the action. A status of false reports a lost device and true a live one.
        /// signalChanged asks for the input channel tree to be rebuilt.
        /// </summary>
        public static void DeviceStatusProcessEvent(object sender, bool status, bool signalChanged)
        {
            ActiveTaskThread task = sender as ActiveTaskThread;
            if (!status)
            {
                gui.gui_.Dispatcher.Invoke(new Action(() =>
                {
                    // Only the first failure is shown. While the banner is visible, failures from
                    // other addresses replace neither its text nor Global.devConnStatus.
                    if (gui.gui_.disConnectionError.Visibility == Visibility.Hidden)
                    {
                        string strDisplay = "";
                        // The text reads "<name> <address> <suffix>". With the default strings,
                        // address A gives "Dev A Disconnected". The spaces around the address are
                        // what the recovery branch searches for.
                        strDisplay = string.Format("{0} {1} {2}", gui.gui_.mDeviceNameString, task.GetAddr(), gui.gui_.mDeviceDisconnected);
                        gui.gui_.disConnectionError.Content = strDisplay;
                        gui.gui_.disConnectionError.Visibility = Visibility.Visible;
                        Global.devConnStatus.devIp = task.GetAddr();
                        Global.devConnStatus.bConnectStatus = false;
                    }
                }));
                // A failure returns here, so signalChanged has no effect while a device is
                // reported down.
                return;
            }
            else
            {
                gui.gui_.Dispatcher.Invoke(new Action(() =>
                {
                    if (gui.gui_.disConnectionError.Content != null)
                    {
                        string _contentDes = "";
                        _contentDes = (string)gui.gui_.disConnectionError.Content;
                        // The banner is hidden only when the recovering device is the one it
                        // names. Searching for the address with a space on both sides stops it
                        // from matching the start of a longer address.
                        if (_contentDes.Contains(" " + task.GetAddr() + " ") && gui.gui_.disConnectionError.Visibility == Visibility.Visible)
                        {
                            Global.devConnStatus.devIp = "";
                            Global.devConnStatus.bConnectStatus = true;
                            gui.gui_.disConnectionError.Visibility = Visibility.Hidden;
                        }
                    }
                }));
            }

            // Reached only for a live device, after the banner check, when that device reports its
            // input signals changed.
            if (signalChanged)
            {
                gui.gui_.Dispatcher.Invoke(new Action(() =>
                {
                    gui.gui_.InputSourcePanel.updateInputChannelTree();
                }));
            }
        }
        /// <summary>
        /// With enable false the wall view becomes current. With enable true nothing changes unless
        /// the wall view is already current, and in that case setCurrentView returns at once.
        /// </summary>
        public void setAdjustCaptureRegions(bool enable)
        {
            if (enable && gui.currentView == gui.WallView_)
            {
                setCurrentView(gui.WallView_);
            }
            else if (!enable)
            {
                setCurrentView(gui.WallView_);
            }
        }
        /// <summary>
        /// Asking for the current state does nothing, so the selection and view survive repeated
        /// clicks on the same panel button. A real change clears the monitor selection, stores the
        /// state and redraws.
        /// </summary>
        public void setState(State newstate)
        {
            if (gui.state == newstate)
            {
                return;
            }
            // Makes the wall view current for every state change, before the selection is cleared.
            setAdjustCaptureRegions(false);
            gui.WallView_.selectedMonitors.Clear();

            if (newstate == State.ConfigureDevices || newstate == State.OpenWindowPanel)
            {
                setCurrentView(gui.WallView_);
            }
            // gui.state is written only after the view switch, so onDeactivate and onActivate
            // still see the previous state.
            gui.state = newstate;

            gui.redrawCanvas();
        }

        /// <summary>
        /// Builds the shared objects in dependency order: canvases, display wall, wall view (with
        /// init), devices view, panel references, and last gui.gui_, which the static
        /// DeviceStatusProcessEvent uses. setState needs WallView_ to exist. If gui.state already
        /// equals ConfigureDevices at this point, setState returns at once and skips its view
        /// switch and redraw.
        /// </summary>
        public void initialise()
        {
            gui.mainCanvas = main_canvas;
            gui.main_canvas_outer = main_canvas_outer;

            double w = gui.mainCanvas.ActualWidth;
            double h = gui.mainCanvas.ActualHeight;
            gui.displayWall = new DisplayWall();
            gui.WallView_ = new WallView();

            gui.WallView_.init();

            gui.DevicesView_ = new DevicesView();

            gui.monitorDetail_ = monitorDetail_var;
            gui.Monitor_ = monitorsPanel;
            gui.DevicePanel_ = DevicesPanel;
            gui.InputPanel = InputSourcePanel;

            gui.gui_ = this;

            gui.loadDeviceTestPatterns();
            setState(State.ConfigureDevices);
            gui.update();
            switch_language(Global.languageId);

            
            // The combo is filled only when language files exist. Setting SelectedIndex raises
            // SelectionChanged. When that index names Global.languageId, the handler finds no
            // change and does nothing.
            ObservableCollection<LanguageFileMangr.LanguageFileItem> list = LanguageFileMangr.GetInst().m_vLanguageFilelist;
            if (list.Count > 0)
            {
                this.comboxBoxLanguageSelect.ItemsSource = list;
                int iSel = LanguageFileMangr.GetInst().getIndexByName(Global.languageId);
                this.comboxBoxLanguageSelect.SelectedIndex = iSel;
            }
        }
        /// <summary>
        /// Every label is read with UtilityDll.ReadIniData(section, key, fallback, file) from
        /// App_path/Data/Language/&lt;lang&gt;.txt; for example, "en" reads Data/Language/en.txt.
        /// Panel captions always take the value read, including its fallback. Tooltips further down
        /// are replaced only when the value has more than one character, so an empty or missing key
        /// keeps the text set in XAML. Other panels are switched separately by
        /// comboxBoxLanguageSelect_SelectionChanged.
        /// </summary>
        public void switch_language(string lang)
        {
            int fontSize = 18;
            string lang_des = Global.App_path +"/Data/Language/" + lang + ".txt";
            string value_item = null;
            value_item = UtilityDll.ReadIniData("dev", "input", "dev", lang_des);
            this.Option_InputPanelButton.Content = value_item;
            this.Option_InputPanelButton.FontSize = fontSize;

            value_item = UtilityDll.ReadIniData("dev", "device", "dev", lang_des);
            this.Option_DeviceButton.Content = value_item;
            this.Option_DeviceButton.FontSize = fontSize;

            value_item = UtilityDll.ReadIniData("dev", "output", "dev", lang_des);
            this.Option_MonitorOutputPanelButton.Content =value_item;
            this.Option_MonitorOutputPanelButton.FontSize = fontSize;

            value_item = UtilityDll.ReadIniData("dev", "version", "Version", lang_des);
            this.Option_VersionPanelButton.Content = value_item;
            this.Option_VersionPanelButton.FontSize = fontSize;



            value_item = UtilityDll.ReadIniData("app", "title", "", lang_des);
            this.Title = value_item;
            
            value_item = UtilityDll.ReadIniData("Button_Tip", "measure_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                this.display_tip.Text = value_item;
            }
            value_item = UtilityDll.ReadIniData("Button_Tip", "center_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                this.center_tip.Text = value_item;
            }
            value_item = UtilityDll.ReadIniData("Button_Tip", "snap_monitor_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                this.snap_monitor_tip.Text = value_item;
            }

            value_item = UtilityDll.ReadIniData("Button_Tip", "snap_grid_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                this.snap_grid_tip.Text = value_item;
            }

            value_item = UtilityDll.ReadIniData("Button_Tip", "save_as_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                this.save_as_tip.Text = value_item;
            }


            value_item = UtilityDll.ReadIniData("Button_Tip", "load_layout_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                this.load_layout_tip.Text = value_item;
            }


            value_item = UtilityDll.ReadIniData("Button_Tip", "edid_editor_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                this.edid_editor_tip.Text = value_item;
            }

            value_item = UtilityDll.ReadIniData("Button_Tip", "update_dev_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                this.update_dev_tip.Text = value_item;
            }

            value_item = UtilityDll.ReadIniData("Button_Tip", "update_dev_scene_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                // This key fills a tooltip TextBlock through .Text. The next key,
                // update_dev_scene, sets the scene button's own Content.
                this.update_buttonDeviceScene.Text = value_item;
            }
            value_item = UtilityDll.ReadIniData("Button_Tip", "update_dev_scene", "", lang_des);
            if (value_item.Length > 1)
            {
                this.buttonDeviceScene.Content = value_item;
            }
            
            value_item = UtilityDll.ReadIniData("Button_Tip", "update_connect2device_tip", "", lang_des);
            if (value_item.Length > 1)
            {
                this.update_buttonConnect2Device.Text = value_item;
            }

            // Refreshes the connect button caption in the new language. The argument is true while
            // disconnected, which selects the "connect" text.
            setInterfaceStatus(!Global.connectStatus);


            // Cached for DeviceStatusProcessEvent. A banner already on screen keeps its text in
            // the old language.
            mDeviceNameString = UtilityDll.ReadIniData("dev", "devName", "Dev", lang_des);
            mDeviceDisconnected = UtilityDll.ReadIniData("dev", "devDisconnect", "Disconnected", lang_des);
            this.version_tip.Text = UtilityDll.ReadIniData("dev", "version", "Version", lang_des);
        }


        /// <summary>
        /// Deactivates the old view, stores and activates the new one, then redraws. Either view
        /// may be null. Asking for the view that is already current does nothing, not even a
        /// redraw.
        /// </summary>
        public void setCurrentView(WallView view)
        {
            if (gui.currentView == view)
            {
                return;
            }

            if (gui.currentView != null)
            {
                gui.currentView.onDeactivate();
            }

            gui.currentView = view;


            if (gui.currentView != null)
            {
                gui.currentView.onActivate();
            }
            gui.redrawCanvas();
        }
        /// <summary>
        /// Expects a point in main-window coordinates and maps it into main_canvas_outer's space.
        /// The test is half-open: with a width of 800, x = 0 counts as inside and x = 800 as
        /// outside.
        /// </summary>
        public bool  PointInCanvasWindows(Point ptCursor)
       {
            bool bInCanvas = false;
            double width = main_canvas_outer.ActualWidth;
            double height = main_canvas_outer.ActualHeight;

            Point ptDraw = gui.MainWindow.TranslatePoint(ptCursor, main_canvas_outer);
            if (ptDraw.X < 0 || ptDraw.X >= width || ptDraw.Y < 0 || ptDraw.Y >= height)
            {
                bInCanvas = false;
                return bInCanvas;
            }
            else
            {
                bInCanvas = true;
            }
             return bInCanvas;
            
       }

        /// <summary>
        /// Moves outside the outer canvas are dropped first, so dragging past the edge freezes the
        /// drag instead of passing off-canvas positions on. In both states, moveToleranceExceeded
        /// becomes true once the cursor is gui.MoveTolerance or more from the press point on either
        /// axis. With a tolerance of 4 and a press at (100,100), (104,100) sets it but (103,103)
        /// does not.
        /// </summary>
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            double x = e.GetPosition(this).X;
            double y = e.GetPosition(this).Y;
            Point ptCursor = new Point(x,y);
            if (!PointInCanvasWindows(ptCursor))
            {
                return;
            }
            if (gui.state == State.ConfigureDevices)
            {
                if (gui.mouseDownPosition != null)
                {
                    if (Math.Abs(gui.mouseDownPosition.x - x) >= gui.MoveTolerance ||
                        Math.Abs(gui.mouseDownPosition.y - y) >= gui.MoveTolerance)
                    {
                        gui.moveToleranceExceeded = true;
                    }
                }
                if( gui.DevicesView_!=null)
                {
                    // The devices view only sees moves while the left button is held. The wall
                    // view below receives every move inside the canvas, button or not.
                    if(e.LeftButton == MouseButtonState.Pressed)
                    {
                        gui.DevicesView_.onMouseMove(sender, e);
                        gui.redrawCanvas();
                        gui.DevicesView_.InvalidateVisual();
                    }                   
                }
            }
            else
            {

                if (gui.mouseDownPosition != null)
                {
                    if (Math.Abs(gui.mouseDownPosition.x - x) >= gui.MoveTolerance ||
                        Math.Abs(gui.mouseDownPosition.y - y) >= gui.MoveTolerance)
                    {
                        gui.moveToleranceExceeded = true;
                    }
                }
                if (gui.currentView != null)
                {
                    gui.currentView.onMouseMove(sender, e);
                    gui.redrawCanvas();
                    gui.currentView.InvalidateVisual();
                }
            }
        }


        /// <summary>
        /// Marks the event handled before anything else, so no other element reacts to the press. A
        /// single left click records the press point for the move-tolerance test and passes the
        /// click to the active view. In ConfigureDevices, a multi-click on a device sets that
        /// device's mode to 0; in other states repeated clicks are ignored. Right presses are only
        /// marked handled, since menus open on release.
        /// </summary>
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            double x = e.GetPosition(this).X;
            double y = e.GetPosition(this).Y;
            e.Handled = true;
            if (MouseButtonState.Pressed == e.LeftButton)
            {
                if (gui.state == State.ConfigureDevices)
                {
                    if (e.ClickCount == 1)
                    {


                        gui.mouseDownPosition = new Vec2(x, y);
                        gui.moveToleranceExceeded = false;

                        gui.DevicesView_.onMouseDown(sender, e);
                        gui.DevicesView_.Focus();
                    }
                    else
                    {
                        SeldeNexDevice smartDev = gui.DevicesView_.GetDeviceRef(sender, e);
                        if (smartDev != null)
                        {
                            uint devinmode = 0;
                            gui.DevicesView_.setDeviceMode(smartDev.Id, devinmode, smartDev);
                        }
                    }

                }
                else
                {
                    if (e.ClickCount == 1)
                    {

                        gui.mouseDownPosition = new Vec2(x, y);
                        gui.moveToleranceExceeded = false;

                        // onActivate and Keyboard.Focus run on every single click, so keyboard
                        // input returns to the wall view even after a panel control took focus.
                        gui.currentView.onMouseDown(sender, e);
                        gui.currentView.Focus();
                        gui.currentView.onActivate();

                        Keyboard.Focus(gui.currentView);
                    }
                }
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// Builds a context menu with one item, whose caption comes from key MenuItem_1 in the
        /// Menu_Input section of the current language file.
        /// </summary>
        private ContextMenu GetContextMenu()
        {
            string lang_des = Global.App_path + "/Data/Language/" + Global.languageId + ".txt";
            string menuItemName = UtilityDll.ReadIniData("Menu_Input", "MenuItem_1", "", lang_des);
            string menuItemEDID = UtilityDll.ReadIniData("Menu_Input", "MenuItem_2", "", lang_des);
            string menuItemEdidEditor = UtilityDll.ReadIniData("Menu_Input", "MenuItem_3", "EDID", lang_des);
            string menuItemUsbPlayer = UtilityDll.ReadIniData("Menu_Input", "MenuItem_4", "USB Player", lang_des);

            ContextMenu cmenu = new ContextMenu();
            System.Windows.Controls.MenuItem menuItem1 = new System.Windows.Controls.MenuItem();
            menuItem1.Header = menuItemName;
            cmenu.Items.Add(menuItem1);


            return cmenu;
        }

        /// <summary>
        /// Every release resets the cursor to an arrow, undoing any resize cursor from
        /// setCursorResizeStyle. In ConfigureDevices, a right release opens the devices view's
        /// menu, and a left release ends its drag and clears Global.configDevMode. In other states,
        /// a left release reaches the wall view only inside the canvas, and a right release opens
        /// its menu only in ConfigMonitors.
        /// </summary>
        private void Window_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            if (gui.state == State.ConfigureDevices)
            {
                if(System.Windows.Input.MouseButton.Right == e.ChangedButton)
                {
                    if(MouseButtonState.Released == e.RightButton)
                    {
                        gui.DevicesView_.onContextMenu(sender, e);
                    }
                }


                else if(System.Windows.Input.MouseButton.Left== e.ChangedButton)
                {
                    if (MouseButtonState.Released == e.LeftButton)
                    {
                        gui.DevicesView_.onMouseUp(sender, e);
                        Global.configDevMode = false;
                        gui.redrawCanvas();
                    }
                }
            }
            else
            {
                if (System.Windows.Input.MouseButton.Left == e.ChangedButton)
                {
                    if (MouseButtonState.Released == e.LeftButton)
                    {
                        if (gui.currentView != null)
                        {
                            if (main_canvas != null)
                            {
                                // 获取 Canvas 的宽和高
                                Size size = new Size();
                                // The hit rectangle runs from main_canvas_outer's offset in its
                                // parent to that offset plus main_canvas's size. An offset of
                                // (200,50) and a 1000×600 canvas give corners (200,50) and
                                // (1200,650), so a release at (1250,300) is not passed on.
                                size.Width = main_canvas.ActualWidth;
                                size.Height = main_canvas.ActualHeight;
                                var bounds = VisualTreeHelper.GetOffset(gui.main_canvas_outer);
                                XSpliteS.Model.Rectangle pos = new XSpliteS.Model.Rectangle(bounds.X, bounds.Y, size.Width + bounds.X, size.Height + bounds.Y);
                                Vec2 ptCursor = new Vec2(e.GetPosition(this).X, e.GetPosition(this).Y);
                                if (pos.containsPoint(ptCursor))
                                {
                                    gui.currentView.onMouseUp(sender, e);
                                }
                            }
                        }
                    }
                }
                else if(System.Windows.Input.MouseButton.Right== e.ChangedButton)
                {
                    if (MouseButtonState.Released == e.RightButton)
                    {
                        if (gui.state==State.ConfigMonitors&& gui.currentView!=null)
                        {
                            gui.currentView.onContextMenu(sender,e);
                        }
                    }
                }
                


                // The press point and tolerance flag are cleared here only outside
                // ConfigureDevices. In that state they last until the next press.
                gui.mouseDownPosition = null;
                gui.moveToleranceExceeded = false;
                gui.redrawCanvas();


                if (gui.state != State.ConfigureDevices && gui.selectedInput != null)
                {
                    uint dwWinID = gui.selectedInput.WinId;
                    int cstSourceId = gui.selectedInput.InputChannelId;
                    SeldeNexSDK smartSDK = SeldeNexSDK.GetInst();

                    SMART_WINCONTEXT winContent = new SMART_WINCONTEXT();
                    winContent.WinId = dwWinID;
                    winContent.SourceId = cstSourceId;
                    winContent.win_full = 0;
                    Vec2 ptPos = gui.selectedInput.position;
                    double width = gui.selectedInput.width;
                    double height = gui.selectedInput.height;

                    // selectedInput.position is the window's centre. A position of (500,300) with
                    // a size of 200×100 gives a horizontal span of 400–600 and a vertical span of
                    // 250–350.
                    double winStartX_ = ptPos.x - width / 2;
                    double winStartY_ = ptPos.y - height / 2;

                    winContent.win_hstart = winStartX_;
                    winContent.win_hend = winStartX_ + width;
                    winContent.win_vstart = winStartY_;
                    winContent.win_vend = winStartY_ + height;
                }

            }
        }

        /// <summary>
        /// In ConfigureDevices, wheel events are ignored while the left button is down. In other
        /// states they always go to the current view.
        /// </summary>
        private void Window_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (gui.state == State.ConfigureDevices)
            {
                if (System.Windows.Input.MouseButtonState.Released == e.LeftButton)
                {
                    gui.DevicesView_.onMouseWheel(sender, e);
                }
            }
            else if (gui.currentView != null)
            {
                gui.currentView.onMouseWheel(sender, e);
            }
        }
        /// <summary>
        /// Redraws only once a view exists, that is, after initialise has run.
        /// </summary>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (gui.currentView != null)
            {
                gui.redrawCanvas();
            }
        }

        private void appDetail_var_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {


        }



        private void appDetail_var_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (gui.WallView_ != null)
            {

            }

        }

        /// <summary>
        /// The four Option buttons act as a radio group: each handler checks its own button and
        /// clears the other three. This one shows the devices panel and the input detail with its
        /// controller hidden. monitorDetail_var is first set Visible and then Hidden, so it ends
        /// hidden. Clearing mouseDownPosition stops a press made in the previous panel from
        /// counting as a drag.
        /// </summary>
        private void DevicePanel_Click(object sender, RoutedEventArgs e)
        {
            State state = gui.state;
            setState(State.ConfigureDevices);

            this.Option_DeviceButton.IsChecked = true;
            this.Option_MonitorOutputPanelButton.IsChecked = false;
            this.Option_InputPanelButton.IsChecked = false;
            this.Option_VersionPanelButton.IsChecked = false;

            DevicesPanel.Visibility = Visibility.Visible;
            monitorsPanel.Visibility = Visibility.Hidden;
            this.monitorDetail_var.Visibility = Visibility.Visible;
            this.InputSourcePanel.Visibility = Visibility.Hidden;
            this.InputSourceDetail_var.Visibility = Visibility.Visible;
            this.InputSourceDetail_var.ShowController(false);
            this.monitorsPanel.Visibility = Visibility.Hidden;
            this.monitorDetail_var.Visibility = Visibility.Hidden;
            gui.mouseDownPosition = null;
        }

        /// <summary>
        /// Enters ConfigMonitors, the only state in which a right release opens the wall view's
        /// context menu. Shows the monitor list and monitor detail and hides both input panels.
        /// </summary>
        private void MonitorOutputPanel_Click(object sender, RoutedEventArgs e)
        {
            State state = gui.state;

            setState(State.ConfigMonitors);


            this.Option_DeviceButton.IsChecked = false;
            this.Option_MonitorOutputPanelButton.IsChecked = true;
            this.Option_InputPanelButton.IsChecked = false;
            this.Option_VersionPanelButton.IsChecked = false;



            DevicesPanel.Visibility = Visibility.Hidden;
            monitorsPanel.Visibility = Visibility.Visible;
            this.monitorDetail_var.Visibility = Visibility.Visible;
            this.InputSourcePanel.Visibility = Visibility.Hidden;
            this.InputSourceDetail_var.Visibility = Visibility.Hidden;
            gui.mouseDownPosition = null;
        }
        /// <summary>
        /// Shows the input panel together with its controller, which every other panel keeps
        /// hidden.
        /// </summary>
        private void OpenWindowPanel_Click(object sender, RoutedEventArgs e)
        {
            this.Option_DeviceButton.IsChecked = false;
            this.Option_MonitorOutputPanelButton.IsChecked = false;
            this.Option_InputPanelButton.IsChecked = true;
            this.Option_VersionPanelButton.IsChecked = false;

            State state = gui.state;

            setState(State.OpenWindowPanel);

            DevicesPanel.Visibility = Visibility.Hidden;
            monitorsPanel.Visibility = Visibility.Hidden;
            this.monitorDetail_var.Visibility = Visibility.Hidden;
            this.InputSourcePanel.Visibility = Visibility.Visible;
            this.InputSourceDetail_var.Visibility = Visibility.Visible;
            this.InputSourceDetail_var.ShowController(true);
            gui.mouseDownPosition = null;


        }

        public void Window_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Starts an asynchronous layout save only when connected and Global.devsStatus_isNormal is
        /// true; otherwise nothing is saved. An exception while starting the save is written to the
        /// console and not rethrown.
        /// </summary>
        public void SaveOutputLedsLayoutPreOperations()
        {
            try
            {
                UtilityDll.OutputDebugStringW("等待 ***********SaveOutputLedsLayoutPreOperations ");
                if (Global.connectStatus && Global.devsStatus_isNormal)
                {
                    gui.Monitor_.AsynSaveLayout();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }

        /// <summary>
        /// A null IsChecked (indeterminate) counts as off. A sender that is not a ToggleButton
        /// leaves the grid setting unchanged.
        /// </summary>
        private void button_snap_grid_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton menuItem = sender as ToggleButton;
            bool toggled = false;
            if (menuItem != null)
            {

                bool? bChecked = menuItem.IsChecked;
                if (bChecked != null && (bool)bChecked == true)
                {
                    toggled = true;
                }

                gui.WallView_.toggleSnapToGrid(toggled);
            }
        }

        /// <summary>
        /// This handler and the two below it flip the wall view setting on each click without
        /// reading the button's IsChecked.
        /// </summary>
        private void button_snap_monitors_Click(object sender, RoutedEventArgs e)
        {
            gui.WallView_.toggleSnapToMonitors();
        }

        private void button_snap_guides_Click(object sender, RoutedEventArgs e)
        {

            gui.WallView_.toggleSnapToGuides();
        }

        private void button_measurements_Click(object sender, RoutedEventArgs e)
        {
            gui.WallView_.toggleMeasurements();
        }

        /// <summary>
        /// In ConfigureDevices this centres the devices view camera and panel; in other states it
        /// centres the wall view camera. Nothing happens before initialise has created WallView_.
        /// </summary>
        private void button_centre_Click(object sender, RoutedEventArgs e)
        {
            if (gui.WallView_ != null)
            {
                if (gui.state==State.ConfigureDevices)
                {
                    gui.DevicesView_.centreCamera();
                    gui.DevicesView_.centreDevicesDisplayPanel();
                    gui.redrawCanvas();
                }
                else
                {
                    gui.WallView_.centreCamera();
                    gui.redrawCanvas();
                }
                
                
            }
        }
        /// <summary>
        /// Maps an edge or corner hit to a resize cursor. Opposite edges share a cursor
        /// (North/South use SizeNS, East/West use SizeWE), and so do opposite corners
        /// (NorthEast/SouthWest use SizeNESW, NorthWest/SouthEast use SizeNWSE). Any other result
        /// restores the arrow.
        /// </summary>
        public void setCursorResizeStyle(HitResult hitResult)
        {
            switch (hitResult)
            {
                case HitResult.North:
                    this.Cursor = Cursors.SizeNS;
                    break;

                case HitResult.NorthEast:
                    this.Cursor = Cursors.SizeNESW;
                    break;

                case HitResult.East:
                    this.Cursor = Cursors.SizeWE;
                    break;

                case HitResult.SouthEast:
                    this.Cursor = Cursors.SizeNWSE;
                    break;

                case HitResult.South:
                    this.Cursor = Cursors.SizeNS;
                    break;

                case HitResult.SouthWest:
                    this.Cursor = Cursors.SizeNESW;
                    break;

                case HitResult.West:
                    this.Cursor = Cursors.SizeWE;
                    break;

                case HitResult.NorthWest:
                    this.Cursor = Cursors.SizeNWSE;
                    break;

                default:
                    this.Cursor = Cursors.Arrow;
                    break;
            }
        }

        /// <summary>
        /// Only logs Global.selectedInputChannelId, and only when the drop effect is Move.
        /// </summary>
        private void main_canvas_outer_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if(e.Effects==DragDropEffects.Move)
            {
                int ChannelId = Global.selectedInputChannelId;
                Console.WriteLine("ChannelId={0}", ChannelId);
            }
            
        }

        /// <summary>
        /// Kills every running process named EEdit before starting App_path\EEdit2\EEdit.exe, so
        /// this button leaves at most one editor running. Errors from the start and from the kill
        /// loop are each written to the console and not shown to the user.
        /// </summary>
        private void button_edid_editor_Click(object sender, RoutedEventArgs e)
        {
            string selfName = "EEdit";
            try
            {
                
                foreach (var item in Process.GetProcessesByName("EEdit"))
                {
                    item.Kill();
                }
                try
                {
                    string path = Global.App_path + @"\EEdit2\" + selfName + ".exe";

                    Process.Start(path);
                }
                catch (Exception em)
                {
                    Console.WriteLine(em.Message);
                }


            }
            catch (Exception em_1)
            {
                Console.WriteLine(em_1.Message);
            }

        }

        /// <summary>
        /// A dialog result of false or null saves nothing. The chosen name goes to
        /// FileSoftScene.SaveLayoutFile, and errors are only logged.
        /// </summary>
        private void button_save_as_Click(object sender, RoutedEventArgs e)
        {
            string newLayoutName;
            SaveAsDlg saveAsDlg = new SaveAsDlg();
            var dlgResult = saveAsDlg.ShowDialog();
            if (dlgResult == true)
            {
                newLayoutName = saveAsDlg.GetLayoutName();

                try
                {
                    XSpliteS.SceneModel.FileSoftScene.GetInst().SaveLayoutFile(newLayoutName);
                }
                catch (Exception em)
                {
                    Console.WriteLine(em.Message);
                }

            }
        }

        /// <summary>
        /// Global.bLoadFileLayoutMode stays true while the dialog and load run, and is cleared
        /// afterwards even when the dialog is cancelled. The device heartbeat is paused during the
        /// load. EnableHeartbeat returns its previous state, and the heartbeat is turned back on
        /// only if it was on before. In every case the input list is refreshed when connected, and
        /// the devices view is recentred.
        /// </summary>
        private void button_load_layout_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
               
                Global.bLoadFileLayoutMode = true;
                LoadLayout loadLayout = new LoadLayout();
                var dlgResult = loadLayout.ShowDialog();
                if (dlgResult == true)
                {
                    bool heartbeat_oldstatus = DevicesKeepAliveTool.GetInst().EnableHeartbeat(false);
                    string szSelectName = loadLayout.GetSelectedLayoutName();
                    string layoutPath = Global.App_path + @"\Layout\" + szSelectName;
                    DateTime dtnow = new DateTime();
                    dtnow = DateTime.Now;
                    // Milliseconds since the start of the hour: 2 min 3.450 s past the hour gives
                    // 2*60*1000 + 3*1000 + 450 = 123450. The difference from lTimeend is logged as
                    // the load time.
                    int lTimebegin = ((dtnow.Minute * 60) * 1000 +  dtnow.Second * 1000 + dtnow.Millisecond);
                    // A layout that fails to load still leaves keep-alive, the flag and the views
                    // as below.
                    try
                    {
                        loadPreLayoutFile(layoutPath);
                    }
                    catch (Exception em)
                    {
                        Console.WriteLine(em.Message);
                    }
                    dtnow = DateTime.Now;
                    int lTimeend = ((dtnow.Minute * 60) * 1000 + dtnow.Second * 1000 + dtnow.Millisecond);
                    string strDisplay = string.Format("timesace={0}", (lTimeend - lTimebegin));
                    Console.WriteLine(strDisplay);
                    if(heartbeat_oldstatus)
                    {
                         DevicesKeepAliveTool.GetInst().EnableHeartbeat(true);
                    }
                }
                Global.bLoadFileLayoutMode = false;
                //加载完布局文件，更新需要用到的变量参数
                SeldeNexSDK smartSDK = SeldeNexSDK.GetInst();
                if (Global.connectStatus)
                {
                    smartSDK.SeldeNex_AllInputList();
                }

                gui.gui_.InputSourcePanel.updateInputChannelTree();
                gui.DevicesView_.centreCamera();
                gui.DevicesView_.centreDevicesDisplayPanel();
                gui.redrawCanvas();


            }
            catch (Exception em)
            {
                Console.WriteLine(em.Message);
            }
        }



        /// <summary>
        /// A negative index (no selection) is ignored, and picking the current language does
        /// nothing. The new name is stored in Global.languageId before switch_language runs,
        /// because helpers such as setInterfaceStatus and GetContextMenu read the global, not an
        /// argument. Each panel is then switched, the scene dialog only if it has been created, and
        /// the choice is saved as setting/lang in Data\global.ini.
        /// </summary>
        private void comboxBoxLanguageSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combox_mg_style = sender as ComboBox;
            if (combox_mg_style != null)
            {
                int isel = combox_mg_style.SelectedIndex;
                if (isel >= 0)
                {
                    e.Handled = true;
                    string strNewLanguageName = LanguageFileMangr.GetInst().LanguageNameById(isel);
                    if (Global.languageId != strNewLanguageName)
                    {
                        Global.languageId = strNewLanguageName;
                        switch_language(strNewLanguageName);

                        gui.Monitor_.switch_language(strNewLanguageName);
                        gui.monitorDetail_.switch_language(strNewLanguageName);
                        this.DevicesPanel.switch_language(strNewLanguageName);

                        this.InputSourcePanel.switch_language(strNewLanguageName);
                        this.InputSourceDetail_var.switch_language(strNewLanguageName);

                        if(m_deviceSceneDlg!=null)
                        {
                            m_deviceSceneDlg.switch_language(strNewLanguageName);
                        }

                        string fileAddr = Global.App_path + @"\Data\global.ini";
                        UtilityDll.WriteStringData("setting", "lang", strNewLanguageName, fileAddr);

                        if (gui.DevicesView_ != null)
                        {
                            gui.DevicesView_.switch_language(Global.languageId);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Queries device versions before the modal dialog opens. After the dialog closes, the
        /// Version button stays checked and the others unchecked, while gui.state and the visible
        /// panels stay as they were.
        /// </summary>
        private void VersionPanel_Click(object sender, RoutedEventArgs e)
        {
            this.Option_DeviceButton.IsChecked = false;
            this.Option_MonitorOutputPanelButton.IsChecked = false;

            this.Option_InputPanelButton.IsChecked = false;
            this.Option_VersionPanelButton.IsChecked = true;
            VersionDlg version = new VersionDlg();
            SeldeNexModel smartSDK = SeldeNexModel.GetInst();
            smartSDK.QueryDevicesVersion();
            version.ShowDialog();
           
        }

        /// <summary>
        /// Same query and dialog as VersionPanel_Click, without touching the Option buttons.
        /// </summary>
        private void button_SoftDeviceVersion(object sender, RoutedEventArgs e)
        {
            VersionDlg version = new VersionDlg();
            SeldeNexModel smartSDK = SeldeNexModel.GetInst();
            smartSDK.QueryDevicesVersion();
            version.ShowDialog();
        }
        
        /// <summary>
        /// Reads the layout file into the model, saves the link database when connected, and
        /// rebuilds the wall and open windows from the layout. It then starts one
        /// SendSynDeviceParams thread for each device id from 1 to GetDeviceCount(). The UI thread
        /// blocks until every thread has set its AutoResetEvent, so the devices are configured in
        /// parallel but the refresh below runs only after all of them. With a count of 0, no
        /// threads start.
        /// </summary>
        private void loadPreLayoutFile(string layoutName)
        {
            SeldeNexModel smartSDK = SeldeNexModel.GetInst();
            XSpliteS.SceneModel.FileSoftScene.GetInst().LoadLayoutFromFile(layoutName);
            if (Global.connectStatus)
            {
                smartSDK.SaveDB_DevLinkdb();
            }
            gui.Monitor_.createWallFromPreLayoutFile();
            gui.gui_.InputSourcePanel.createNewOpenWindowFromSmartDevice();

            int count = smartSDK.GetDeviceCount();
            if(count>0)
            {
                List<AutoResetEvent> mResetList = new List<AutoResetEvent>();
                for (int i = 1; i<=count; i++)
                {
                    AutoResetEvent resetEvent = new AutoResetEvent(false);
                    mResetList.Add(resetEvent);
                    myThreadData td = new myThreadData();
                    td.devId = i;
                    td.mReset = resetEvent;
                    Thread myThread = new Thread(new ParameterizedThreadStart(SendSynDeviceParams));
                    myThread.Start(td);
                }
                for (int i = 0; i< count; i++)
                {
                    mResetList[i].WaitOne();
                }
            }
            smartSDK.updateAllDevMode();
            gui.gui_.InputSourcePanel.updateInputChannelTree();
            gui.Monitor_.UpdateMonitorPanel();
            gui.WallView_.centreCamera();
            gui.WallView_.moveDevicesToCenter();
            gui.redrawCanvas();
        }
        /// <summary>
        /// Argument for one SendSynDeviceParams thread: the device id to configure and the event
        /// the thread sets when it finishes.
        /// </summary>
        class myThreadData
        {
            public int devId;
            public AutoResetEvent mReset;
        }
        /// <summary>
        /// Runs on a worker thread for one device. It sends the stored resolution (if any) and the
        /// device mode, then each output channel of the device with its screen frame, then the
        /// combined display-mode mask, then zero-size channels for unused physical outputs. Last,
        /// it moves every window whose main device is linked to this one. The event is set only at
        /// the end, which releases the wait in loadPreLayoutFile.
        /// </summary>
        public static void SendSynDeviceParams(object data)
        {
            myThreadData taskData = (myThreadData)data;
            Console.WriteLine(taskData.devId);

            UInt32 devID = (UInt32)taskData.devId;
            UInt32 phy_ch = 0;
            SeldeNexSDK smartSDK = SeldeNexSDK.GetInst();

            if (smartSDK.m_devResolution.ContainsKey(devID))
            {
                SMART_RESOLUTIONEX smartRes = smartSDK.m_devResolution[devID];
                smartSDK.SeldeNex_SetResolution(devID, smartRes);
            }
            
            
            smartSDK.SeldeNex_SetDeviceMode(devID, smartSDK.GetDeviceMode(devID));

            UInt32 dwDisplayMode = 0;

            List<uint> mPhyChList = new List<uint>();
            SMART_LED_OUTPUTCHANNEL madeoutputChannel = new SMART_LED_OUTPUTCHANNEL();
            SMART_LED_OUTPUTCHANNEL_FRAME vFrame = new SMART_LED_OUTPUTCHANNEL_FRAME();
            for (int iOutChannel = 0; iOutChannel < smartSDK.m_smartOutputChannel.Count; iOutChannel++)
            {
                // madeoutputChannel is assigned before the device check, so after the loop it
                // holds the last channel in the whole list, whatever its device. vFrame holds the
                // frame of the last channel that belonged to this device.
                madeoutputChannel = smartSDK.m_smartOutputChannel[iOutChannel];
                SMART_LED_OUTPUTCHANNEL smartLed = madeoutputChannel;
                if (smartLed.devId != devID)
                {
                    continue;
                }
                // Physical channel numbers wrap into 1–4: phy_ch 7 gives ((7-1)%4)+1 = 3, and
                // phy_ch 4 stays 4.
                phy_ch = ((smartLed.phy_ch - 1) % 4) + 1;

                mPhyChList.Add(phy_ch);
                vFrame = smartLed.vScreemEdge;

                smartSDK.SeldeNex_SetLedScrFrame(smartLed.devId, phy_ch, vFrame);
                smartSDK.SeldeNex_SetLedOutputChannel(smartLed.devId, smartLed);

                // screenID falls in 0–3 and picks one bit of dwDisplayMode. displayMode 1 sets
                // that bit, so screen 6 gives (6-1)%4 = 1 and bit 0x2. displayMode 0 clears the
                // bit with the complement mask (0xD for 0x2). Screens 1 and 3 both in mode 1 give
                // 0x1|0x4 = 0x5. The last channel for a screen decides its bit.
                UInt32 screenID = ((smartLed.screenId - 1) % 4);
                if (smartLed.displayMode == 0)
                {
                    if (screenID == 0)
                    {
                        dwDisplayMode = (dwDisplayMode & 0xE);
                    }
                    else if (screenID == 1)
                    {
                        dwDisplayMode = (dwDisplayMode & 0xD);
                    }
                    else if (screenID == 2)
                    {
                        dwDisplayMode = (dwDisplayMode & 0xB);
                    }
                    else if (screenID == 3)
                    {
                        dwDisplayMode = (dwDisplayMode & 0x7);
                    }
                }
                else if (smartLed.displayMode == 1)
                {
                    if (screenID == 0)
                    {
                        dwDisplayMode = (dwDisplayMode | 0x1);
                    }
                    else if (screenID == 1)
                    {
                        dwDisplayMode = (dwDisplayMode | 0x2);
                    }
                    else if (screenID == 2)
                    {
                        dwDisplayMode = (dwDisplayMode | 0x4);
                    }
                    else if (screenID == 3)
                    {
                        dwDisplayMode = (dwDisplayMode | 0x8);
                    }
                }
            }


            // A rejected mask is only logged; the channel and window steps below still run.
            if (!(smartSDK.SeldeNex_ChangeDisplayMode(devID, dwDisplayMode)))
            {
                Console.WriteLine("设置输出模式失败！");
            }


            // Each physical channel 1–4 with no output for this device gets the last matched frame
            // and a copy of madeoutputChannel renumbered to that channel, with zero width and
            // height. If channels 1 and 3 are in use, channels 2 and 4 are sent as zero-size
            // outputs.
            for (UInt32 i = 1; i <= 4; i++)
            {
                bool bFind = false;
                for (int j = 0; j < mPhyChList.Count; j++)
                {
                    if (mPhyChList[j] == i)
                    {
                        bFind = true;
                        break;
                    }
                }
                //没有打开
                if (!bFind)
                {
                    smartSDK.SeldeNex_SetLedScrFrame(devID, i, vFrame);
                    
                    SMART_LED_OUTPUTCHANNEL smartLed = madeoutputChannel.Copy();
                    smartLed.devId = devID;
                    smartLed.screenId = i;
                    smartLed.phy_ch = i;
                    smartLed.h_size = 0;
                    smartLed.v_size = 0;
                    smartSDK.SeldeNex_SetLedOutputChannel(devID, smartLed);
                }
            }

            

            // For each known window, this fetches the devices linked with devID and treats the
            // first entry as the main device. A window registered on the main device is moved on
            // this device when devID appears in the list, and the inner loop stops at that match.
            for (int iWin = 0, iSize = XSpliteS.Model.SeldeNexSDK.GetInst().m_smartWindowList.Count; iWin < iSize; ++iWin)
            {
                SMART_WINCONTEXT smartWin = XSpliteS.Model.SeldeNexSDK.GetInst().m_smartWindowList[iWin];
                //当前设备所有级联设备的列表
                List<uint> mDevList = new List<uint>();
                XSpliteS.Model.SeldeNexSDK.GetInst().GetLinedDevicesList(devID, ref mDevList);

                uint mainDevId = 0;
                uint currDevId = 0;
                //更新设备ID
                for (int i = 0; i < mDevList.Count; i++)
                {
                    SMART_WINCONTEXT winParam = new SMART_WINCONTEXT();
                    winParam = smartWin;
                    mainDevId = mDevList[0];
                    currDevId = mDevList[i];
                    if (winParam.devId == mainDevId && currDevId == devID)
                    {
                        winParam.devId = currDevId;

                        // The rotation table is indexed by physical output 0–3. Each monitor of
                        // this device fills entry (Id-1)%4, so monitor Id 6 fills index 1. An
                        // entry with no monitor keeps only its phy_ch.
                        SMART_ROTE_PARAMETERS[] vRote = new SMART_ROTE_PARAMETERS[4];
                        //一定要先赋值
                        vRote[0].phy_ch = 1;
                        vRote[1].phy_ch = 2;
                        vRote[2].phy_ch = 3;
                        vRote[3].phy_ch = 4;

                        for (int j = 0; j < gui.displayWall.monitors.Count; j++)
                        {
                            XSpliteS.Model.Monitor monitor = gui.displayWall.monitors[j];
                            if (monitor.devId == winParam.devId)
                            {
                                UInt16 idx = (UInt16)((monitor.Id - 1) % 4);
                                smartSDK.SeldeNex_GetRotateParameters(winParam, monitor, ref vRote[idx]);
                            }
                        }
                        smartSDK.SeldeNex_MoveWindow(winParam, vRote);
                        break;
                    }
                }
            }
            // The event is set before the final log, so the UI thread may continue before this
            // message prints.
            taskData.mReset.Set();
            string strDisplay = string.Format("SendSynDeviceParams, devId={0}",devID);
            Console.WriteLine(strDisplay);
        }

        /// <summary>
        /// Disconnects first, so the device links are closed before the updater runs. If a process
        /// named UpdateUtil is running, the named event "UpdateEvent" is set to signal it and no
        /// new copy starts. If that event cannot be opened, OpenExisting throws, bAlreadyExist
        /// stays false, and a new UpdateUtil starts anyway. The new process gets the selected
        /// device's "ip:port" as its argument, or an empty string when the address is unknown.
        /// </summary>
        private void button_update_dev_Click(object sender, RoutedEventArgs e)
        {
            Disconnect2Device();
            try
            {
                bool bAlreadyExist = false;
                string selfName = "UpdateUtil";
                Process[] processes = Process.GetProcesses();
                foreach (Process p in processes)
                {
                    if(p.ProcessName== selfName)
                    {
                        try
                        {
                            EventWaitHandle mWaitExistEvent = EventWaitHandle.OpenExisting("UpdateEvent");
                            if (mWaitExistEvent != null)
                            {
                                mWaitExistEvent.Set();
                            }
                            bAlreadyExist = true;
                        }
                        catch (Exception em)
                        {
                            Console.WriteLine(em.Message);
                        }
                        break;
                    }
                }

                if (!bAlreadyExist)
                {
                    string path = Global.App_path + @"\UpdateUtil\UpdateUtil.exe";
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = path;
                    RENTAREN_DEVICE_IP devip = new RENTAREN_DEVICE_IP();
                    uint devId = Global.selectedDeviceId;
                    string strIpAddr = "";
                    if (SeldeNexModel.GetInst().GetDeviceIP(devId, ref devip))
                    {
                        strIpAddr = string.Format("{0}:{1}", devip.Ip, devip.Port);
                    }
                    else
                    {
                        strIpAddr = "";
                    }

                    info.Arguments = strIpAddr;
                    info.CreateNoWindow = true;
                    System.Diagnostics.Process.Start(info);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Opens the hardware update dialog for one device and blocks until it closes.
        /// Connect2Device calls it for the first device whose status is not normal.
        /// </summary>
        private void devSoftwareUpdate(uint devId = 1, DEVICE_STATUS devStatus = DEVICE_STATUS.DEVICE_STATUS_NORMAL)
        {
            UpdateDeviceHardware updateDevsHardware = new UpdateDeviceHardware();
            updateDevsHardware.SetDevId(devId, devStatus);
            updateDevsHardware.ShowDialog();

        }
        /// <summary>
        /// Unlike Disconnect2Device, this resets everything whatever the connection state. It hides
        /// the banner, marks all devices normal, stops keep-alive before closing the link, removes
        /// the open windows, shows the connect caption, and clears connectStatus and
        /// bInit_ChangeResOK.
        /// </summary>
        public void CloseAllDevice()
        {
            disConnectionError.Visibility = Visibility.Hidden;
            gui.DevicePanel_.ConnectStatus();

            SeldeNexSDK smartSDK = SeldeNexSDK.GetInst();
            Global.devsStatus_isNormal = true;

            DevicesKeepAliveTool.GetInst().StopTask();
            smartSDK.SeldeNex_CloseConnection();
            
            if (gui.displayWall.removeAllInputWindow())
            {
                gui.redrawCanvas();
            }
            setInterfaceStatus(true);
            Global.connectStatus = false;
            Global.bInit_ChangeResOK = false;

        }

        /// <summary>
        /// Always stops keep-alive and closes the SDK connection. It removes windows and updates
        /// the button and connectStatus only if a connection was open. Global.devsStatus_isNormal
        /// and bInit_ChangeResOK keep their values.
        /// </summary>
        private void Disconnect2Device()
        {
            DevicesKeepAliveTool.GetInst().StopTask();

            SeldeNexSDK smartSDK = SeldeNexSDK.GetInst();

            smartSDK.SeldeNex_CloseConnection();
            if (Global.connectStatus)
            {
                if (gui.displayWall.removeAllInputWindow())
                {
                    gui.redrawCanvas();
                }
                setInterfaceStatus(true);
                Global.connectStatus = false;
            }

        }

        /// <summary>
        /// Tears down any earlier link and keep-alive, reloads the link database, then connects.
        /// The UI is rebuilt from device data only when the connection succeeds and every device
        /// reports normal. In that case bInit_ChangeResOK ends true; on the other non-exception
        /// paths it ends false.
        /// </summary>
        private void Connect2Device()
        {
            gui.DevicePanel_.ConnectStatus();
            SeldeNexSDK smartSDK = SeldeNexSDK.GetInst();
            bool bInitSucceeded = false;
            Global.devsStatus_isNormal = true;

            DevicesKeepAliveTool.GetInst().StopTask();
            smartSDK.SeldeNex_CloseConnection();

            try
            {
                SeldeNexModel.GetInst().Load_Linkdb();
                if (smartSDK.SeldeNex_Connection())
                {
                    Global.connectStatus = true;
                    // Re-read after SeldeNex_Connection; devices are reset and their real data
                    // fetched only while it is still true.
                    if (Global.devsStatus_isNormal)
                    {
                        smartSDK.SeldeNex_ResetAllDevices();//重置所有设备
                        if (smartSDK.SeldeNex_AllDevicesRealDataAsync())
                        {
                            gui.InputPanel.SetUSBPlayerContrlEnable(1);
                        }
                    }
                    else
                    {
                        // A device is in the middle of an update: the firmware dialog for the first one.
                        foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
                        {
                            DEVICE_STATUS devStatus = DEVICE_STATUS.DEVICE_STATUS_NORMAL;
                            if (SeldeNexModel.GetInst().GetDeviceStatusById(dev.Id, ref devStatus) && devStatus != DEVICE_STATUS.DEVICE_STATUS_NORMAL)
                            {
                                devSoftwareUpdate(dev.Id, devStatus);
                                break;
                            }
                        }
                        // The dialog closes the device links: left disconnected, as after a failed
                        // connect, so the next Connect reads the updated devices.
                        smartSDK.SeldeNex_CloseConnection();
                        Global.connectStatus = false;
                    }


                    // After the update branch this receives true and shows "connect".
                    // bInitSucceeded copies connectStatus, so the refresh below runs only after a
                    // full connect.
                    setInterfaceStatus(!Global.connectStatus);
                    bInitSucceeded = Global.connectStatus;
                }
                else
                {
                    Global.connectStatus = false;
                    setInterfaceStatus(true);
                    bInitSucceeded = false;
                }


            }
            catch (Exception e)
            {
                // An exception returns here disconnected, leaving bInit_ChangeResOK unchanged.
                Console.WriteLine("{0}", e.Message);
                smartSDK.SeldeNex_CloseConnection();
                Global.connectStatus = false;
                setInterfaceStatus(true);
                return;
            }

            if (bInitSucceeded)
            {
                // Keep-alive restarts only after a full connect. The refresh steps have their own
                // try block, so a failure there still leaves the device connected and
                // bInit_ChangeResOK true.
                SeldeNexSDK.GetInst().SENDKeepAlive();
                try
                {
                    SeldeNexModel smartModel = SeldeNexModel.GetInst();
                    //开始更新新连接设备的界面
                    smartModel.updateAllDevMode();

                    gui.WallView_.selectedMonitors.Clear();
                    gui.gui_.InputSourcePanel.updateInputChannelTree();
                    gui.Monitor_.UpdateMonitorPanel();
                    gui.Monitor_.createWallFromSmartData();
                    gui.gui_.InputSourcePanel.createNewOpenWindowFromSmartDevice();
                    
                    gui.DevicesView_.centreCamera();
                    gui.DevicesView_.moveDevicesToCenter();
                    gui.DevicesView_.centreDevicesDisplayPanel();
                    gui.WallView_.centreCamera();
                    gui.WallView_.moveDevicesToCenter();
                    gui.redrawCanvas();
                }
                catch (Exception em)
                {
                    Console.WriteLine(em.Message);
                }
            }

            if (bInitSucceeded == true)
            {
                Global.bInit_ChangeResOK = true;
            }
            else
            {
                Global.bInit_ChangeResOK = false;
            }

        }

        /// <summary>
        /// Works as a toggle: clicking while connected disconnects, otherwise it connects. The
        /// banner is hidden first either way.
        /// </summary>
        private void buttonConnect2Device_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            disConnectionError.Visibility = Visibility.Hidden;
            if (Global.connectStatus)
            {
                Disconnect2Device();
                return;
            }
            Connect2Device();
            
        }
        /// <summary>
        /// A status of true means disconnected: the button shows the localized "connect" text in
        /// black. false shows "dis_connect" in green. Callers pass either !Global.connectStatus or
        /// true.
        /// </summary>
        private void setInterfaceStatus(bool status)
        {
            string content = "";
            string lang = Global.languageId;
            string lang_des = Global.App_path + @"/Data/Language/" + lang + ".txt";
            if (status)
            {
                content = UtilityDll.ReadIniData("dev", "connect", "", lang_des);
                this.buttonConnect2Device.Content = content;
                this.buttonConnect2Device.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                content = UtilityDll.ReadIniData("dev", "dis_connect", "", lang_des);
                this.buttonConnect2Device.Content = content;
                this.buttonConnect2Device.Foreground = System.Windows.Media.Brushes.Green;
            }


        }

        /// <summary>
        /// The dialog is created once and placed 10 px left of the work area's right edge and 130
        /// px from the top. Later clicks only toggle its visibility, so its position and contents
        /// are kept.
        /// </summary>
        private void buttonDeviceScene_Click(object sender, RoutedEventArgs e)
        {
            if (m_deviceSceneDlg == null)
            {
                m_deviceSceneDlg = new DeviceSceneDlg();
                var wwidth = System.Windows.SystemParameters.WorkArea.Width;
                m_deviceSceneDlg.Left = wwidth- m_deviceSceneDlg.Width-10;
                m_deviceSceneDlg.Top = 130;
            }

            if (m_deviceSceneDlg.IsVisible)
            {
                m_deviceSceneDlg.Visibility = Visibility.Hidden;
            }
            else
            {
                m_deviceSceneDlg.Visibility = Visibility.Visible;
            }
          
        }

        /// <summary>
        /// Closes the scene dialog, if one was created, when the window unloads. Any error is
        /// written to the console.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                if(m_deviceSceneDlg!=null)
                {
                    m_deviceSceneDlg.Close();
                }
            }
            catch(Exception em)
            {
                Console.WriteLine(em.Message);
            }
            
        }

        /// <summary>
        /// Stops keep-alive and then kills the current process. This ends every thread of the
        /// program, including device workers and hidden dialogs, without waiting for a normal
        /// shutdown.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process myprocess = System.Diagnostics.Process.GetCurrentProcess();
                if (myprocess != null)
                {
                    DevicesKeepAliveTool.GetInst().StopTask();
                    myprocess.Kill();
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.Message);
            }
        }

        /// <summary>
        /// Clicking the banner only hides it. Global.devConnStatus keeps the failure record, and a
        /// later failure report can show the banner again.
        /// </summary>
        private void disConnectionError_MouseUp(object sender, MouseButtonEventArgs e)
        {
            disConnectionError.Visibility = Visibility.Hidden;
        }
    }
}
