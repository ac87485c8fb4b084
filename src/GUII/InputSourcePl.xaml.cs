/*
 * A WPF control lets the operator pick a device or input channel from a tree, open, place or close
 * signal windows on the display wall, and preview local media samples. Choosing a tree node writes
 * the choice into Global.selectedDeviceId, Global.selectedInputChannelId and
 * Global.selectedDeviceFlag, and the window-building methods read those fields later. A new window
 * is sized from the union of the monitors of linked devices, or from a mouse drag. Its source
 * resolution comes from the SDK channel list or from ResolutionFile, and the Input is added to
 * gui.displayWall.inputs and selected. OpenMaxWindow then sends the geometry to every linked
 * device through SeldeNex_MoveWindow. The tree's context menu opens rename, mode, EDID, resolution
 * and USB player dialogs, and the media panel drives two MediaElements under an animated control
 * bar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using XSpliteS.GUII.Dlg;
using XSpliteS.Model;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace XSpliteS.GUII
{
    /// <summary>
    /// Interaction logic for InputSourcePl.xaml
    /// </summary>
    [ValueConversion(typeof(ItemsPresenter), typeof(Orientation))]
    public partial class InputSourcePl : UserControl
    {
        /// <summary>
        /// Set from the chosen MediaItem in comboBoxSourceSample_SelectionChanged. PlayButton_Click
        /// only plays or pauses when this path is longer than one character.
        /// </summary>
        private string m_curFileName = "";             //当前最大化播放媒体的绝对路径

        /// <summary>
        /// Holds the SMK_MediaType, cast to int, of the last picture or video chosen; choosing
        /// MediaType_None leaves it unchanged. The mouse handlers animate the control bar only
        /// while it equals MediaType_Video.
        /// </summary>
        private int m_playSourceType;

        /// <summary>
        /// Keeps MediaBorder_MouseEnter from restarting the slide-in animation on every enter. It
        /// is set when the bar slides in and cleared when mediaElementSample_MouseLeave slides it
        /// back out.
        /// </summary>
        private bool m_bShowControlBar = false;
        /// <summary>
        /// Raised by updateInputChannelTree while the tree's ItemsSource is swapped.
        /// signal_tree_SelectedItemChanged skips its work while this is true, so selection events
        /// caused by rebinding do not overwrite the Global device and channel selection.
        /// </summary>
        private bool m_changedDataFlag = false;

        /// <summary>
        /// Whole seconds of the opened video, summed from its hours, minutes and seconds in
        /// mediaElementSample_MediaOpened; for example 0:02:05 gives 125.
        /// </summary>
        private int m_totalVideoTime = 1;

        /// <summary>
        /// InitializeComponent must run first because switch_language and loadUIList write to
        /// controls that are declared in XAML. Labels are applied before the tree and combo box are
        /// bound.
        /// </summary>
        public InputSourcePl()
        {
            InitializeComponent();
            // The USB player button starts hidden; SetUSBPlayerContrlEnable later changes only its
            // IsEnabled state, not its Visibility.
            buttonUSBPlay.Visibility = System.Windows.Visibility.Hidden;

            switch_language(Global.languageId);
            loadUIList();
        }

        /// <summary>
        /// Runs its whole body through gui.gui_.Dispatcher.Invoke, so the caller waits until it
        /// finishes and all wall and control access happens on the UI thread.
        /// createInputWindow_multiDevices_bk fills the wall with inputs first. Then, for every
        /// input in gui.displayWall.inputs, a window context is built and sent to each device
        /// linked to that input's device, one SeldeNex_MoveWindow call per linked device.
        /// </summary>
        public void OpenMaxWindow_bk()
        {
            gui.gui_.Dispatcher.Invoke(new Action(() =>
            {
                if (createInputWindow_multiDevices_bk())
                {
                    // The wall-wide dot pitch is the starting value; it is replaced by a device's
                    // own monitor pitch when a monitor of that device is found below.
                    double display_pitch = gui.Monitor_.dotPitch.getValue();
                    int connectedMonitor = gui.displayWall.inputs.Count;

                    //点击创建信号按钮后打开窗口, 当前选择设备Id
                    uint selDevId = 1;

                    // Each input carries its own devId, so selDevId is taken from the input rather
                    // than from the global selection.
                    for (int inputId = 0; inputId < connectedMonitor; inputId++)
                    {
                        var input = gui.displayWall.inputs[inputId];
                        selDevId = input.devId;

                        SeldeNexSDK _seldeNexAdapter;
                        _seldeNexAdapter = SeldeNexSDK.GetInst();

                        SMART_WINCONTEXT windowsContext = new SMART_WINCONTEXT();
                        List<uint> lineDevIdList = new List<uint>();

                    
                        // Filled from the wall-wide pitch first so the horizontal size has a value
                        // even when no monitor matches the device; in that case the vertical field
                        // keeps its default.
                        windowsContext.pix_hsize_h = (int)utility.DotPitchPhysicalTo1000Int(display_pitch);

                        // The first monitor whose devId matches supplies the pitch for both axes,
                        // and the low halves are zeroed; later matching monitors are not looked at
                        // because of the break.
                        for (int i = 0; i < gui.displayWall.monitors.Count; i++)
                        {
                            var monitor = gui.displayWall.monitors[i];
                            if (monitor.devId == selDevId)
                            {
                                display_pitch = monitor.dotPitch;
                                windowsContext.pix_hsize_h = (int)utility.DotPitchPhysicalTo1000Int(display_pitch);
                                windowsContext.pix_vsize_h = windowsContext.pix_hsize_h;
                                windowsContext.pix_hsize_l = 0;
                                windowsContext.pix_vsize_l = 0;
                                break;
                            }
                        }

                        // The context is only sent when the linked-device list can be read;
                        // otherwise this input produces no device call.
                        if (_seldeNexAdapter.GetLinedDevicesList(selDevId, ref lineDevIdList))
                        {
                            windowsContext.devId = selDevId;
                            windowsContext.WinId = input.WinId;
                            // SourceId is fixed at 0 here, whereas OpenMaxWindow sends the input's
                            // InputChannelId.
                            windowsContext.SourceId = 0;
                            windowsContext.win_full = 0;

                            // The window extents are the input's minimum corner plus its size in
                            // wall coordinates; for example xmin 100 with width 400 gives
                            // win_hstart 100 and win_hend 500.
                            double xmin = input.getXmin();
                            double ymin = input.getYmin();
                            double w = input.width;
                            double h = input.height;

                            windowsContext.win_hstart = (double)xmin;
                            windowsContext.win_hend = (double)(xmin + w);
                            windowsContext.win_vstart = (double)ymin;
                            windowsContext.win_vend = (double)(ymin + h);

                            // The same window id and extents go to every linked device; only devId
                            // is overwritten per pass, so each device receives the window in
                            // shared wall coordinates.
                            for (int i = 0; i < lineDevIdList.Count; i++)
                            {
                                windowsContext.devId = lineDevIdList[i];

                                // A fresh four-slot array is made per device, and each slot is
                                // labelled with physical channel 1 to 4 so that slots left
                                // unmatched by any monitor still carry their channel number.
                                SMART_ROTE_PARAMETERS[] rotateParameters = new SMART_ROTE_PARAMETERS[4];
                                //初始化物理通道号
                                rotateParameters[0].phy_ch = 1;
                                rotateParameters[1].phy_ch = 2;
                                rotateParameters[2].phy_ch = 3;
                                rotateParameters[3].phy_ch = 4;

                                for (int k = 0; k < gui.displayWall.monitors.Count; k++)
                                {
                                    var monitor = gui.displayWall.monitors[k];
                                    {
                                        if (monitor.devId == windowsContext.devId)
                                        {
                                            // Monitor Id is mapped to a slot by (Id - 1) % 4: Id 1
                                            // goes to slot 0, Id 4 to slot 3 and Id 5 back to slot
                                            // 0. Two monitors of the same device whose Ids differ
                                            // by four fill the same slot, and the later one in the
                                            // list wins.
                                            ushort ch_no = (ushort)((monitor.Id - 1) % 4);
                                            _seldeNexAdapter.SeldeNex_GetRotateParameters(windowsContext, monitor, ref rotateParameters[ch_no]);
                                        }
                                    }
                                }
                                // One move call per linked device carries all four slots,
                                // including any that no monitor filled.
                                _seldeNexAdapter.SeldeNex_MoveWindow(windowsContext, rotateParameters);
                            }
                        }
                    }
                }
            }));
        }
                
        /// <summary>
        /// Handler path of the create button. createInputWindow_multiDevices builds and selects a
        /// new Input for the selected device and channel. Only when that succeeds is
        /// gui.selectedInput read back, the detail panel refreshed and the window context pushed to
        /// each linked device. The canvas is redrawn whether or not creation succeeded.
        /// </summary>
        public void OpenMaxWindow()
        {
            if (createInputWindow_multiDevices())
            {
                // Relies on createInputWindow_multiDevices having just called gui.selectInput with
                // the new input.
                Input input = gui.selectedInput;
                if ( input != null)
                {
                    // Shows the new window's position and size in the detail panel before the
                    // devices are told about it.
                    gui.gui_.InputSourceDetail_var.updateWinIdDetail(input.position, input.width, input.height);

                    //点击创建信号按钮后打开窗口, 当前选择设备Id
                    uint selDevId = Global.selectedDeviceId;

                    SeldeNexSDK _seldeNexAdapter;
                    _seldeNexAdapter = SeldeNexSDK.GetInst();

                    SMART_WINCONTEXT windowsContext = new SMART_WINCONTEXT();
                    List<uint> lineDevIdList = new List<uint>();

                    // The wall-wide pitch fills both axes as a fallback before the per-device
                    // monitor search.
                    double display_pitch = gui.Monitor_.dotPitch.getValue();
                    windowsContext.pix_hsize_h = (int)utility.DotPitchPhysicalTo1000Int(display_pitch);
                    windowsContext.pix_vsize_h = windowsContext.pix_hsize_h;

                    // The first monitor that belongs to the selected device overrides the pitch
                    // for both axes and zeroes the low halves.
                    for (int i = 0; i < gui.displayWall.monitors.Count; i++)
                    {
                        var monitor = gui.displayWall.monitors[i];
                        if (monitor.devId == selDevId)
                        {
                            windowsContext.pix_hsize_h = (int)utility.DotPitchPhysicalTo1000Int(monitor.dotPitch);
                            windowsContext.pix_vsize_h = windowsContext.pix_hsize_h;
                            windowsContext.pix_hsize_l = 0;
                            windowsContext.pix_vsize_l = 0;
                            break;
                        }
                    }

                    // The linked list is requested again for Global.selectedDeviceId, whereas the
                    // input itself was created under the first linked device id chosen in
                    // createInputWindow_multiDevices.
                    if (_seldeNexAdapter.GetLinedDevicesList(selDevId, ref lineDevIdList))
                    {
                        windowsContext.devId = selDevId;
                        windowsContext.WinId =  gui.selectedInput.WinId;
                        // The selected input channel is sent as SourceId, so the devices show the
                        // channel picked in the tree.
                        windowsContext.SourceId = gui.selectedInput.InputChannelId;
                        windowsContext.win_full = 0;

                        // Extents are the minimum corner plus size; for example ymin 50 and height
                        // 300 give win_vstart 50 and win_vend 350.
                        double xmin = input.getXmin();
                        double ymin = input.getYmin();
                        double w = input.width;
                        double h = input.height;

                        windowsContext.win_hstart = (double)xmin;
                        windowsContext.win_hend = (double)(xmin + w);
                        windowsContext.win_vstart = (double)ymin;
                        windowsContext.win_vend = (double)(ymin + h);

                        // Every linked device gets the same window id, source and extents, with
                        // only devId replaced for each call.
                        for (int i = 0; i < lineDevIdList.Count; i++)
                        {
                            windowsContext.devId = lineDevIdList[i];

                            // Each device starts from four slots labelled physical channel 1 to 4,
                            // and slots without a matching monitor are sent as they are.
                            SMART_ROTE_PARAMETERS[] rotateParameters = new SMART_ROTE_PARAMETERS[4];
                            //初始化物理通道号
                            rotateParameters[0].phy_ch = 1;
                            rotateParameters[1].phy_ch = 2;
                            rotateParameters[2].phy_ch = 3;
                            rotateParameters[3].phy_ch = 4;

                            for (int k = 0; k < gui.displayWall.monitors.Count; k++)
                            {
                                var monitor = gui.displayWall.monitors[k];
                                {
                                    if (monitor.devId == windowsContext.devId)
                                    {
                                        // Same mapping as above: (Id - 1) % 4 puts monitors 1 to 4
                                        // into slots 0 to 3 and wraps from monitor 5.
                                        ushort ch_no = (ushort)((monitor.Id - 1) % 4);
                                        _seldeNexAdapter.SeldeNex_GetRotateParameters(windowsContext, monitor, ref rotateParameters[ch_no]);
                                    }
                                }
                            }
                            // Sends the context and the rotation slots for this linked device.
                            _seldeNexAdapter.SeldeNex_MoveWindow(windowsContext, rotateParameters);
                        }
                    }
                }
            }
            // Always runs, so a failed creation still repaints the wall with whatever inputs
            // exist.
            gui.redrawCanvas();
        }
        private void CreateInput_Click(object sender, RoutedEventArgs e)
        {
            OpenMaxWindow();
        }

        /// <summary>
        /// Rebuilds the wall's input list from the windows held in SeldeNexSDK.m_smartWindowList,
        /// turning each window context back into an Input. Existing inputs are cleared first, so
        /// only device-reported windows remain. The centre comes from the midpoints of the extents
        /// and the size from their differences. The resolution comes from the device's channel
        /// entry or from ResolutionFile. Each input is selected as it is added, so the last one
        /// stays selected.
        /// </summary>
        public void createNewOpenWindowFromSmartDevice()
        {
            gui.displayWall.inputs.Clear();
            SeldeNexSDK _seldeNexAdapter;
            _seldeNexAdapter = SeldeNexSDK.GetInst();

            _seldeNexAdapter = SeldeNexSDK.GetInst();

            int count = _seldeNexAdapter.m_smartWindowList.Count;

            for (int i = 0; i < count; i++)
            {
                SMART_WINCONTEXT windowsContext = SeldeNexSDK.GetInst().m_smartWindowList[i];

                int selResolutionId = Global.dropdownResolutionId;

                Vec2 c = new Vec2();
                // Centre is the midpoint of each axis; for example win_hstart 0 and win_hend 1920
                // give c.x 960.
                c.x = (windowsContext.win_hstart + windowsContext.win_hend) / 2;
                c.y = (windowsContext.win_vstart + windowsContext.win_vend) / 2;

                // These values are used when neither the channel list nor the resolution file
                // supplies a resolution.
                int vrx = 1920;
                int vry = 1080;
                int vrrate = 60;

                double w = windowsContext.win_hend - windowsContext.win_hstart;
                double h = windowsContext.win_vend - windowsContext.win_vstart;

                uint disV = 1920;
                uint disH = 1080;

                uint selDevId = windowsContext.devId;
                int cntCh = _seldeNexAdapter.m_smartInputChannelList.Count;
                // Without any SDK channel data, the resolution comes from the ResolutionFile entry
                // for the dropdown's id; if that lookup fails, the 1920 by 1080 at 60 defaults
                // stay.
                if (cntCh <= 0)
                {
                    ResolutionFile.PIXEL_INFO resInfo = new ResolutionFile.PIXEL_INFO();

                    ResolutionFile resFile = ResolutionFile.GetInst();

                    //// 获取分辨的数据成功
                    if (resFile.GetResolutionById(selResolutionId, ref resInfo))
                    {
                        vrrate = resInfo.RefreshRate;
                        vrx = resInfo.DE_LENGTH;
                        vry = resInfo.DE_HEIGHT;
                    }
                }
                else
                {
                    // The first channel whose devId matches this window's device decides the
                    // resolution, and the loop stops there.
                    for (int j = 0; j < cntCh; j++)
                    {
                        if (selDevId == _seldeNexAdapter.m_smartInputChannelList[j].devId )
                        {
                            // resH goes into disV and then into vrx, and resV goes into disH and
                            // then into vry.
                            disV = _seldeNexAdapter.m_smartInputChannelList[j].resH;
                            disH = _seldeNexAdapter.m_smartInputChannelList[j].resV;

                            // A zero in either dimension falls back to the resolution file, and a
                            // failed lookup leaves the defaults. When the channel reports both
                            // sizes, only width and height are taken and the refresh rate stays
                            // 60.
                            if ( (0 == disV) || (0 == disH) )
                            {
                                ResolutionFile.PIXEL_INFO resInfo = new ResolutionFile.PIXEL_INFO();

                                ResolutionFile resFile = ResolutionFile.GetInst();

                                //// 获取分辨的数据成功
                                if (!resFile.GetResolutionById(selResolutionId, ref resInfo))
                                {
                                    break;
                                }

                                vrrate = resInfo.RefreshRate;
                                vrx = resInfo.DE_LENGTH;
                                vry = resInfo.DE_HEIGHT;

                                break;
                            }

                            

                            vrx = (int)disV;
                            vry = (int)disH;

                            break;
                        }
                    }
                }

                // The Input is built from the device id, the source resolution and refresh rate,
                // the centre and the window size in wall units.
                Input input = new Input(windowsContext.devId, vrx, vry, vrrate, c.x, c.y, w, h);

                // Carries the device's window id and source channel over, so later move and close
                // calls address the same window on the device.
                input.WinId = windowsContext.WinId;
                input.InputChannelId = windowsContext.SourceId;

                gui.displayWall.inputs.Add(input);
                // Selecting inside the loop leaves the last created input as the selected one.
                gui.selectInput(input);
            }
        }

        /// <summary>
        /// Builds a window from a mouse drag whose start is Global.openWinLeftTopCorner and whose
        /// end is (x, y). It runs only while Global.bOpenWinFlag is set and a channel id of zero or
        /// more is selected. The drag box is centred, grown to the source aspect ratio and added as
        /// a new input. Free monitors that fall inside it are then attached to it. Drags of 10
        /// units or less on either axis create nothing.
        /// </summary>
        public void createInputByDrag(double x, double y)
        {
            int i = 0;
            uint devId = 1;
            if (Global.bOpenWinFlag)
            {
                {
                    // Bounds of all monitors not yet attached to an input are unioned. If there
                    // are none, a fixed rectangle is used so that centre() still has a value.
                    Rectangle r = Rectangle.createEmpty();

                    SeldeNexSDK _seldeNexAdapter;
                    _seldeNexAdapter = SeldeNexSDK.GetInst();

                    for (i = 0; i < gui.displayWall.monitors.Count; i++)
                    {
                        Monitor monitor = gui.displayWall.monitors[i];
                        if (monitor.attachedInput == null)
                        {
                            r.union(gui.displayWall.monitors[i].getScreenBounds());
                        }
                    }

                    if (r.isEmpty())
                    {
                        r = new Rectangle(-500, -500, 500, 500);
                    }

                    int selResolutionId = Global.dropdownResolutionId;
                    int selChannelId_sub = Global.selectedInputChannelId;

                    if (Global.selectedInputChannelId >= 0)
                    {
                        Vec2 c = r.centre();

                        int vrx = 1920;
                        int vry = 1080;
                        int vrrate = 60;
                        // Stays 1, a square ratio, when no resolution source gives a size.
                        double vrAspectRatio = 1;

                        // The device comes from the wall view's selected device, not from
                        // Global.selectedDeviceId.
                        devId = (uint)gui.WallView_.SelectedDevId;
                        uint disV = 1920;
                        uint disH = 1080;
                        int cntCh = _seldeNexAdapter.m_smartInputChannelList.Count;

                        // 未获取到Smart设备的通道信号
                        if (cntCh <= 0)
                        {
                            ResolutionFile.PIXEL_INFO resInfo = new ResolutionFile.PIXEL_INFO();

                            ResolutionFile resFile = ResolutionFile.GetInst();

                            //// 获取分辨的数据成功
                            if (resFile.GetResolutionById(selResolutionId, ref resInfo))
                            {
                                vrrate = resInfo.RefreshRate;
                                vrx = resInfo.DE_LENGTH;
                                vry = resInfo.DE_HEIGHT;

                                // For 1920 by 1080 the ratio is about 1.778.
                                vrAspectRatio = (double)vrx / (double)vry;
                            }
                        }
                        else
                        {
                            for (int j = 0; j < cntCh; j++)
                            {
                                if (devId == _seldeNexAdapter.m_smartInputChannelList[j].devId)
                                {
                                    disV = _seldeNexAdapter.m_smartInputChannelList[j].resH;
                                    disH = _seldeNexAdapter.m_smartInputChannelList[j].resV;

                                    // 获取Smart设备的通道的分辨率数据失败
                                    // 使用在配置文件中获取的分辨率数据
                                    if ((0 == disV) || (0 == disH))
                                    {
                                        ResolutionFile.PIXEL_INFO resInfo = new ResolutionFile.PIXEL_INFO();

                                        ResolutionFile resFile = ResolutionFile.GetInst();

                                        // 获取分辨的数据成功
                                        if (!resFile.GetResolutionById(selResolutionId, ref resInfo))
                                        {
                                            break;
                                        }

                                        vrrate = resInfo.RefreshRate;
                                        vrx = resInfo.DE_LENGTH;
                                        vry = resInfo.DE_HEIGHT;

                                        vrAspectRatio = (double)vrx / (double)vry;

                                        break;
                                    }

                                    vrx = (int)disV;
                                    vry = (int)disH;

                                    // The ratio uses the channel's own size; for 1280 by 720 it is
                                    // again about 1.778.
                                    vrAspectRatio = (double)disV / (double)disH;

                                    break;
                                }
                            }
                        }

                        // Drag extent from the start corner; for example a start of (100, 100) and
                        // an end of (500, 400) give 400 by 300.
                        double thinkWidth = x - Global.openWinLeftTopCorner.x;
                        double thinkHeight = y - Global.openWinLeftTopCorner.y;

                        // 窗口宽度 >= 10 与窗口高度 >= 10
                        if ((thinkWidth > 10) && (thinkHeight > 10))
                        {
                            // The centre is the middle of the drag box, replacing the
                            // monitor-based centre from above.
                            c.x = Global.openWinLeftTopCorner.x + (thinkWidth / 2);
                            c.y = Global.openWinLeftTopCorner.y + (thinkHeight / 2);

                            // The dimension that is short for the ratio is grown, never shrunk.
                            // For 400 by 300, 1.333 is not above 1.778, so the width becomes 300 ×
                            // 1.778 ≈ 533 and the height stays 300. Since the centre is already
                            // fixed, the box widens evenly on both sides of the drag.
                            if (thinkWidth / thinkHeight > vrAspectRatio)
                            {
                                thinkHeight = thinkWidth / vrAspectRatio;
                            }
                            else
                            {
                                thinkWidth = thinkHeight * vrAspectRatio;
                            }

                            Input input = new Input(devId, vrx, vry, vrrate, c.x, c.y, thinkWidth, thinkHeight);

                            // DeleteWinListById runs for this device before GetWinUniqueId is
                            // asked for an id, and the new input is only added afterwards.
                            gui.displayWall.DeleteWinListById(devId);

                            uint winId = gui.displayWall.GetWinUniqueId(devId);

                            // The channel stored on the input is the globally selected one read at
                            // the start of the method.
                            input.WinId = winId;
                            input.InputChannelId = selChannelId_sub;

                            gui.displayWall.inputs.Add(input);
                            gui.selectInput(input);

                            // Only monitors that are still free are attached, and each must lie
                            // within the new input's bounds as isMonitorWithinBounds judges it.
                            i = 0;
                            for (i = 0; i < gui.displayWall.monitors.Count; i++)
                            {
                                Monitor monitor = gui.displayWall.monitors[i];
                                // a monitor outside the window would untie it and zero its size
                                if (monitor.attachedInput == null && input.isMonitorWithinBounds(monitor))
                                {
                                    input.attachMonitor(monitor);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at once when an input is already selected. Otherwise it builds one input
        /// per device id from 1 up to the number of entries in SeldeNexModel.GetDevIPList, each
        /// covering the visible monitors of that device's linked devices. Devices with no visible
        /// monitor are skipped. The method always returns true.
        /// </summary>
        private bool createInputWindow_multiDevices_bk()
        {
            if (gui.selectedInput != null)
            {
                return true;
            }
            int i = 0;
            uint devId = 0;

            List<uint> lineDevList = new List<uint>();

            // The count of device IP entries sets the upper bound of the device id loop below.
            uint listCnt = (uint)SeldeNexModel.GetDevIPList().Count;

            SeldeNexSDK smSdk = SeldeNexSDK.GetInst();

            devId = 1;
            uint winname = 0;

            for (; devId <= listCnt; devId++)
            {
                // The same list object is passed for every device id.
                smSdk.GetLinedDevicesList(devId, ref lineDevList);

                Rectangle r = Rectangle.createEmpty();

                int j;
                for (j = 0; j < lineDevList.Count; j++)
                {
                    uint lineDevId = lineDevList[j];

                    i = 0;
                    for (; i < gui.displayWall.monitors.Count; i++)
                    {
                        Monitor monitor = gui.displayWall.monitors[i];
                        // Only monitors of linked devices that report IsVisual count, and the
                        // frame checkbox decides whether their bounds include the frame.
                        if ((lineDevId == monitor.devId) && (monitor.IsVisual()))
                        {
                            Rectangle tmp_r = new Rectangle(0, 0, 0, 0);
                            if (openWindowWithFrameCheckbox.IsChecked == true)
                            {
                                tmp_r = monitor.getScreenBoundWithFrame();
                            }
                            else
                            {
                                tmp_r = monitor.getScreenBoundNoFrame();
                            }

                            r.union(tmp_r);
                        }
                    }
                }

                // The input is named after the first linked device when there is one, otherwise
                // after the device id being walked.
                winname = devId;
                if (lineDevList.Count >= 1)
                {
                    winname = lineDevList[0];
                }

                // A device without any visible linked monitor gets no input.
                if (r.isEmpty())
                {
                    continue;
                }

                int selResolutionId = Global.dropdownResolutionId;

                Vec2 c = r.centre();

                int vrx = 1920;
                int vry = 1080;
                int vrrate = 60;
                double vrAspectRatio = 1;


                uint disV = 1920;
                uint disH = 1080;

                int cntCh = smSdk.m_smartInputChannelList.Count;
                if (cntCh <= 0)
                {
                    ResolutionFile.PIXEL_INFO resInfo = new ResolutionFile.PIXEL_INFO();

                    ResolutionFile resFile = ResolutionFile.GetInst();

                    // 获取分辨的数据成功
                    if (resFile.GetResolutionById(selResolutionId, ref resInfo))
                    {
                        vrrate = resInfo.RefreshRate;
                        vrx = resInfo.DE_LENGTH;
                        vry = resInfo.DE_HEIGHT;

                        vrAspectRatio = (double)vrx / (double)vry;
                    }
                }
                else
                {
                    for (int k = 0; k < cntCh; k++)
                    {
                        // The channel list is matched against the loop's devId, not against
                        // winname.
                        if (devId == smSdk.m_smartInputChannelList[k].devId)
                        {
                            disV = smSdk.m_smartInputChannelList[k].resH;
                            disH = smSdk.m_smartInputChannelList[k].resV;

                            if ((0 == disV) || (0 == disH))
                            {
                                ResolutionFile.PIXEL_INFO resInfo = new ResolutionFile.PIXEL_INFO();

                                ResolutionFile resFile = ResolutionFile.GetInst();

                                // 获取分辨的数据成功
                                if (!resFile.GetResolutionById(selResolutionId, ref resInfo))
                                {
                                    break;
                                }

                                vrrate = resInfo.RefreshRate;
                                vrx = resInfo.DE_LENGTH;
                                vry = resInfo.DE_HEIGHT;

                                vrAspectRatio = (double)vrx / (double)vry;

                                break;
                            }

                            vrx = (int)disV;
                            vry = (int)disH;

                            vrAspectRatio = (double)disV / (double)disH;

                            break;
                        }
                    }
                }

                double thinkWidth = r.width();
                double thinkHeight = r.height();
                // The ratio is enforced only when the checkbox is ticked. For a 3840 by 1080
                // union, 3.56 is above 1.778, so the height grows to 3840 / 1.778 ≈ 2160 and the
                // box extends beyond the monitors vertically.
                if (maintainAspectRatioCheckbox.IsChecked == true)
                {
                    if (thinkWidth / thinkHeight > vrAspectRatio)
                    {
                        thinkHeight = thinkWidth / vrAspectRatio;
                    }
                    else
                    {
                        thinkWidth = thinkHeight * vrAspectRatio;
                    }
                }

                Input input = new Input(winname, vrx, vry, vrrate, c.x, c.y, thinkWidth, thinkHeight);

                // Entries for winname are deleted before the new id is requested and the input
                // added.
                gui.displayWall.DeleteWinListById(winname);

                uint winId = gui.displayWall.GetWinUniqueId(1);

                input.WinId = winId;
                // Windows built here carry channel 0.
                input.InputChannelId = 0;

                gui.displayWall.inputs.Add(input);
                gui.selectInput(input);
            }

            return true;
        }
        /// <summary>
        /// Builds one input for the globally selected device and channel, sized to the union of the
        /// visible monitors of all devices linked to that device. It shows a TipDlg and returns
        /// false when no device id above 0 or no channel id of zero or more is selected. It returns
        /// false without a message when none of the linked monitors is visible. On success the new
        /// input is added and selected and the method returns true.
        /// </summary>
        private bool createInputWindow_multiDevices()
        {
            int i = 0;

            //点击创建信号按钮后打开窗口, 当前选择设备Id
            uint selDevId = Global.selectedDeviceId;
            // 当前选择通道Id
            int selChannelId = Global.selectedInputChannelId;
            SeldeNexSDK _seldeNexAdapter;
            _seldeNexAdapter = SeldeNexSDK.GetInst();
            List<uint> lineDevIdlist = new List<uint>();
            // The linked list is fetched before the selection is validated, so the lookup also
            // runs for an invalid selection.
            _seldeNexAdapter.GetLinedDevicesList(selDevId, ref lineDevIdlist);

            //创建可创建信号大小的窗口宽度传入信号框建
            if ((selDevId > 0) && (selChannelId >= 0))
            {
                Rectangle r = Rectangle.createEmpty();

                for (int j = 0; j < lineDevIdlist.Count; j++)
                {
                    uint lineDevId = lineDevIdlist[j];

                    i = 0;
                    for (; i < gui.displayWall.monitors.Count; i++)
                    {
                        Monitor monitor = gui.displayWall.monitors[i];
                        if ((lineDevId == monitor.devId) && (monitor.IsVisual()))
                        {
                            Rectangle tmp_r = new Rectangle(0, 0, 0, 0);
                            // The frame checkbox chooses between monitor bounds with and without
                            // the frame for every monitor in the union.
                            if (openWindowWithFrameCheckbox.IsChecked == true)
                            {
                                tmp_r = monitor.getScreenBoundWithFrame();
                            }
                            else
                            {
                                tmp_r = monitor.getScreenBoundNoFrame();
                            }

                            r.union(tmp_r);
                        }
                    }
                }

                if (lineDevIdlist.Count >= 1)
                {
                    // From here on the first linked device stands in for the selected device, both
                    // for the resolution lookup and for the input's devId.
                    selDevId = lineDevIdlist[0];
                }

                if (r.isEmpty())
                {
                    // With no visible monitor, OpenMaxWindow sends nothing to the devices but
                    // still redraws.
                    return false;
                }

                int selResolutionId = Global.dropdownResolutionId;
                int selChannelId_main = Global.selectedInputChannelId;

                Vec2 c = r.centre();

                int vrx = 1920;
                int vry = 1080;
                int vrrate = 60;
                double vrAspectRatio = 1;

                uint disV = 1920;
                uint disH = 1080;

                int cntCh = _seldeNexAdapter.m_smartInputChannelList.Count;
                if (cntCh <= 0)
                {
                    ResolutionFile.PIXEL_INFO resInfo = new ResolutionFile.PIXEL_INFO();

                    ResolutionFile resFile = ResolutionFile.GetInst();

                    if (resFile.GetResolutionById(selResolutionId, ref resInfo))
                    {
                        vrrate = resInfo.RefreshRate;
                        vrx = resInfo.DE_LENGTH;
                        vry = resInfo.DE_HEIGHT;

                        // The ratio is taken from the file entry, for example 1280 / 1024 = 1.25.
                        vrAspectRatio = (double)vrx / (double)vry;
                    }
                }
                else
                {
                    for (int k = 0; k < cntCh; k++)
                    {
                        if (selDevId == _seldeNexAdapter.m_smartInputChannelList[k].devId)
                        {
                            disV = _seldeNexAdapter.m_smartInputChannelList[k].resH;
                            disH = _seldeNexAdapter.m_smartInputChannelList[k].resV;

                            // A zero width or height from the channel switches to the file entry,
                            // and if that lookup fails the 1920 by 1080 defaults stay with ratio
                            // 1.
                            if ((0 == disV) || (0 == disH))
                            {
                                ResolutionFile.PIXEL_INFO resInfo = new ResolutionFile.PIXEL_INFO();

                                ResolutionFile resFile = ResolutionFile.GetInst();

                                if (!resFile.GetResolutionById(selResolutionId, ref resInfo))
                                {
                                    break;
                                }

                                vrrate = resInfo.RefreshRate;
                                vrx = resInfo.DE_LENGTH;
                                vry = resInfo.DE_HEIGHT;

                                vrAspectRatio = (double)vrx / (double)vry;

                                break;
                            }

                            vrx = (int)disV;
                            vry = (int)disH;

                            vrAspectRatio = (double)disV / (double)disH;

                            break;
                        }
                    }
                }

                double thinkWidth = r.width();
                double thinkHeight = r.height();
                // For a 1920 by 2160 union with ratio 1.778, 0.889 is not above the ratio, so the
                // width becomes 2160 × 1.778 ≈ 3840.
                if (maintainAspectRatioCheckbox.IsChecked == true)
                {
                    if (thinkWidth / thinkHeight > vrAspectRatio)
                    {
                        thinkHeight = thinkWidth / vrAspectRatio;
                    }
                    else
                    {
                        thinkWidth = thinkHeight * vrAspectRatio;
                    }
                }

                Input input = new Input(selDevId, vrx, vry, vrrate, c.x, c.y, thinkWidth, thinkHeight);

                // Clears the entries of this device before a new id is requested and the input is
                // added.
                gui.displayWall.DeleteWinListById(selDevId);

                uint winId = gui.displayWall.GetWinUniqueId(1);

                input.WinId = winId;
                // Stores the selected channel; OpenMaxWindow sends it to the devices as SourceId.
                input.InputChannelId = selChannelId_main;

                gui.displayWall.inputs.Add(input);
                gui.selectInput(input);

                return true;
            }
            else
            {
                // Invalid selection only informs the user with a modal tip; no input is created.
                TipDlg tip = new TipDlg();
                tip.SetInfor("选择一个有效输入通道");
                tip.ShowDialog();
            }

            return false;
        }

        private void CloseInput_Click(object sender, RoutedEventArgs e)
        {
            deleteInput();
        }

        /// <summary>
        /// With a selected input, that window is removed from the wall by its device and window id,
        /// after the wall view's pre-send check. With nothing selected, it closes window 0 on every
        /// device linked to Global.selectedDeviceId directly through the SDK.
        /// </summary>
        public void deleteInput()
        {
            if (gui.selectedInput != null)
            {
                uint winId = gui.selectedInput.WinId;
                uint devId = gui.selectedInput.devId;

                // The wall view check runs while the input is still on the wall, before
                // removeInputById takes it away.
                gui.WallView_.checkPreSend_del2();
                gui.displayWall.removeInputById( devId, winId);
            }
            else
            {
                // 当前选择设备Id
                uint selDevId  = Global.selectedDeviceId;

                SeldeNexSDK _seldeNexAdapter;
                _seldeNexAdapter = SeldeNexSDK.GetInst();

                EnumDeviceMode mode = EnumDeviceMode.DeviceMode_MainDevice;
                _seldeNexAdapter.GetDeviceMode(selDevId, ref mode);

                List<uint> lineDevIdlist = new List<uint>();
                _seldeNexAdapter.GetLinedDevicesList(selDevId, ref lineDevIdlist);

                for (int i = 0; i < lineDevIdlist.Count; i++)
                {
                    // Window id 0 is passed to each linked device.
                    _seldeNexAdapter.SeldeNex_CloseWindow(lineDevIdlist[i], 0);
                }
            }
        }

        /// <summary>
        /// Binds the tree to the model's channel collection and copies gui.maintainAspectRatio into
        /// the checkbox, so the checkbox shows the shared setting when the control is created.
        /// </summary>
        private void loadUIList()
        {
            SeldeNexModel devModel = SeldeNexModel.GetInst();
            DeviceSignalTree.ItemsSource = devModel.getInputChannelList();
            if (gui.maintainAspectRatio)
            {
                maintainAspectRatioCheckbox.IsChecked = true;
            }
            else
            {
                maintainAspectRatioCheckbox.IsChecked = false;
            }
            loadComboBox();
        }
      

        /// <summary>
        /// Binds the shared media list to the combo box, showing each item's Name and using its ID
        /// as the value. It then selects the entry whose ID is 0, if there is one.
        /// </summary>
        private void loadComboBox()
        {
            //加载媒体源以供选择
            comboBoxSourceSample.Items.Clear();
            MediaCollection mediaInfo = MediaCollection.GetInst();
            comboBoxSourceSample.ItemsSource = mediaInfo.getMediaList();
            comboBoxSourceSample.DisplayMemberPath = "Name";
            comboBoxSourceSample.SelectedValuePath = "ID";
            comboBoxSourceSample.SelectedValue = 0;
        }

        /// <summary>
        /// Drag state shared by the tree handlers. _lastMouseDown is the reference point for the
        /// 10-unit movement threshold, draggedItem is captured in treeView_MouseMove and _target is
        /// stored by treeView_Drop.
        /// </summary>
        Point _lastMouseDown;
        TreeViewItem draggedItem;
        TreeViewItem _target;

        /// <summary>
        /// While the left button is held, movement of more than 10 units on either axis from
        /// _lastMouseDown records the tree's selected item as draggedItem. Any exception is written
        /// to the console instead of escaping the handler.
        /// </summary>
        private void treeView_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Console.WriteLine("{0}", e);

                    Point currentPosition = e.GetPosition(DeviceSignalTree);

                    if ((Math.Abs(currentPosition.X - _lastMouseDown.X) > 10.0) ||
                        (Math.Abs(currentPosition.Y - _lastMouseDown.Y) > 10.0))
                    {
                        draggedItem = (TreeViewItem)DeviceSignalTree.SelectedItem;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}", ex);
            }
        }

        /// <summary>
        /// Turns a tree selection into the global selection. A device node sets the device flag,
        /// takes its ChannelId as the device id and resets the channel to 0. A channel node clears
        /// the flag and takes its ChannelId and DeviceId. Either way the USB player button is
        /// enabled to match the chosen device.
        /// </summary>
        private void signal_tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView signal_tree = sender as TreeView;

            if ((signal_tree != null) && signal_tree.HasItems && (signal_tree.SelectedItem != null) && !m_changedDataFlag)
            {
                InputChannel item = (InputChannel)signal_tree.SelectedItem;
                if (item != null)
                {
                    if (item.NodeType == NODETYPE.NODETYPE_DEVICE)
                    {
                        Global.selectedDeviceFlag = true;
                        // For device nodes the ChannelId field is what is stored as the device id.
                        Global.selectedDeviceId = item.ChannelId;
                        Global.selectedInputChannelId = 0;
                    }
                    else
                    {
                        Global.selectedDeviceFlag = false;
                        Global.selectedInputChannelId = (int)item.ChannelId;
                        Global.selectedDeviceId = item.DeviceId;
                    }

                    // Runs after Global.selectedDeviceId is updated, so the button follows the new
                    // device.
                    SetUSBPlayerContrlEnable(Global.selectedDeviceId);
                }

                m_changedDataFlag = false;
            }
        }

        /// <summary>
        /// The drop target is found by walking up from the element under the pointer to its
        /// TreeViewItem, and CheckDropTarget compares it with the dragged item by header text.
        /// Exceptions are swallowed.
        /// </summary>
        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                Point currentPosition = e.GetPosition(DeviceSignalTree);
                if ((Math.Abs(currentPosition.X - _lastMouseDown.X) > 10.0) ||
                    (Math.Abs(currentPosition.Y - _lastMouseDown.Y) > 10.0))
                {
                    // Verify that this is a valid drop
                    TreeViewItem targetItem = GetNearestContainer(e.OriginalSource as UIElement);
                    if (CheckDropTarget(draggedItem, targetItem))
                    {
                        e.Effects = DragDropEffects.Move;
                    }
                    else
                    {
                        e.Effects = DragDropEffects.Move;
                    }
                }

                e.Effects = DragDropEffects.Move;
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// The drop is marked handled with no effect by default. Only when both a target container
        /// and a dragged item exist is the target stored in _target and the effect set to Move.
        /// </summary>
        private void treeView_Drop(object sender, DragEventArgs e)
        {
            try
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                TreeViewItem targetItem = GetNearestContainer(e.OriginalSource as UIElement);

                if ((targetItem != null) && (draggedItem != null))
                {
                    _target = targetItem;
                    e.Effects = DragDropEffects.Move;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Walks VisualTreeHelper parents starting above the child and returns the first one of
        /// type TObject. It returns null for a null child or when the root is reached; the child
        /// itself is never returned.
        /// </summary>
        private static TObject FindVisualParent<TObject>(UIElement child) where TObject : UIElement
        {
            if (child == null)
                return null;

            UIElement parent = VisualTreeHelper.GetParent(child) as UIElement;

            while (parent != null)
            {
                TObject found = parent as TObject;
                if (found != null)
                {
                    return found;
                }
                else
                {
                    parent = VisualTreeHelper.GetParent(parent) as UIElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike FindVisualParent, this also accepts the element itself when it is already a
        /// TreeViewItem, and it returns null once the walk runs out of UIElement parents.
        /// </summary>
        private TreeViewItem GetNearestContainer(UIElement element)
        {
            if (element == null)
                return null;

            // Walk up the element tree to the nearest tree view item.
            TreeViewItem container = element as TreeViewItem;
            while ((container == null) && (element != null))
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                container = element as TreeViewItem;
            }

            return container;
        }

        /// <summary>
        /// Returns true when the two items' headers give different text and false when the text is
        /// equal.
        /// </summary>
        private bool CheckDropTarget(TreeViewItem _sourceItem, TreeViewItem _targetItem)
        {
            bool _isEqual = false;

            if (!_sourceItem.Header.ToString().Equals(_targetItem.Header.ToString()))
            {
                _isEqual = true;
            }
            else
            {
                _isEqual = false;
            }
           
            return _isEqual;
        }

        /// <summary>
        /// Removes the source item from the Items of its nearest TreeViewItem ancestor; exceptions
        /// are written to the console.
        /// </summary>
        private void CopyItem(TreeViewItem _sourceItem, TreeViewItem _targetItem)
        {
            try
            {
                TreeViewItem _ParentItem = FindVisualParent<TreeViewItem>(_sourceItem);

                if (_ParentItem != null)
                {
                    _ParentItem.Items.Remove(_sourceItem);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Copies the checkbox state into gui.maintainAspectRatio, which loadUIList reads back,
        /// while the window-building methods read the checkbox itself.
        /// </summary>
        private void maintainAspectRatioCheckbox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                if (checkBox.IsChecked == true)
                {
                    gui.maintainAspectRatio = true;
                }
                else
                {
                    gui.maintainAspectRatio = false;
                }
            }
        }

      

        /// <summary>
        /// Marking the event handled stops the default right-button handling. The menu depends on
        /// the item that is already selected, not on the node under the pointer. A device node gets
        /// a fresh menu and focus, and any other node or no selection clears the menu so none
        /// appears.
        /// </summary>
        private void signal_tree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            TreeView signal_tree = sender as TreeView;

            if (signal_tree != null)
            {
                InputChannel item = DeviceSignalTree.SelectedItem as InputChannel;

                if (item != null)
                {
                    if (item.NodeType == NODETYPE.NODETYPE_DEVICE)
                    {
                        signal_tree.ContextMenu = GetItemRightContextMenu();
                        signal_tree.Focus();
                        return;
                    }
                    signal_tree.ContextMenu = null;
                }
                else
                {
                    signal_tree.ContextMenu = null;
                }
            }
        }

        /// <summary>
        /// Labels come from section Menu_Input of Data/Language/&lt;languageId&gt;.txt under the
        /// application path, with built-in defaults for the last three. A device selection gets
        /// rename, mode, EDID and resolution entries, plus the USB player entry when the device has
        /// a NET channel. Any other selection returns an empty menu.
        /// </summary>
        private ContextMenu GetItemRightContextMenu()
        {
            string langConFile = Global.App_path + "/Data/Language/" + Global.languageId + ".txt";

            string menu_1 = UtilityDll.ReadIniData("Menu_Input", "MenuItem_1", "", langConFile);
            string menu_2 = UtilityDll.ReadIniData("Menu_Input", "MenuItem_2", "", langConFile);
            string menu_3 = UtilityDll.ReadIniData("Menu_Input", "MenuItem_3", "EDID", langConFile);
            string menu_4 = UtilityDll.ReadIniData("Menu_Input", "MenuItem_4", "USB Player", langConFile);
            string menu_5 = UtilityDll.ReadIniData("Menu_Input", "MenuItem_5", "Resolution", langConFile);

            ContextMenu menu = new ContextMenu();

            // Created before the selection check; it becomes the rename entry when a device is
            // selected.
            MenuItem item_3 = new MenuItem();

            InputChannel item = DeviceSignalTree.SelectedItem as InputChannel;

            if (item == null)
            {
                return menu;
            }

            if (item.NodeType == NODETYPE.NODETYPE_DEVICE)
            {
                item_3.Header = menu_1;
                item_3.Click += new RoutedEventHandler(treeMenu_Modify_Name_Click);
                menu.Items.Add(item_3);

                MenuItem item_2 = new MenuItem();
                item_2.Header = menu_2;
                item_2.Click += new RoutedEventHandler(treeMenu_Mode_Click);
                menu.Items.Add(item_2);

                MenuItem item_4 = new MenuItem();
                item_4.Header = menu_3;
                item_4.Click += new RoutedEventHandler(treeMenu_Edid_Click);
                menu.Items.Add(item_4);

                MenuItem item_6 = new MenuItem();
                item_6.Header = menu_5;
                item_6.Click += new RoutedEventHandler(treeMenu_Query_Resolution_Click);
                menu.Items.Add(item_6);

                uint curDevId = Global.selectedDeviceId;
                // The player entry depends on the globally selected device, set when the node was
                // selected.
                if (IsUSBPlayCard(curDevId))
                {
                    MenuItem item_7 = new MenuItem();
                    item_7.Header = menu_4;
                    item_7.Click += new RoutedEventHandler(treeMenu_Player_Click);
                    menu.Items.Add(item_7);
                }
            }

            return menu;
        }

        /// <summary>
        /// Acts only when a device node is selected. The current mode is queried from the device
        /// while connected, or read from the SDK's cache otherwise, and no dialog opens when
        /// neither succeeds. After the dialog is confirmed, modes and inputs are re-queried when
        /// connected. The new mode is then written to the model and the SDK cache, channel names
        /// are matched again, the tree is rebuilt and the model is saved.
        /// </summary>
        private void treeMenu_Mode_Click(object sender, RoutedEventArgs e)
        {
            SetModeDlg set_mode = new SetModeDlg();

            //设备Id
            uint devId = Global.selectedDeviceId;
            if (Global.selectedDeviceFlag)
            {
                SeldeNexSDK _smartSDK = SeldeNexSDK.GetInst();

                EnumDeviceMode mode = EnumDeviceMode.DeviceMode_MainDevice;
                bool ok = false;

                if (Global.connectStatus)
                {
                    ok = _smartSDK.SeldeNex_QueryDeviceMode(devId, ref mode);
                }
                else
                {
                    ok = _smartSDK.GetDeviceMode(devId , ref mode);
                }

                if (ok)
                {
                    // The dialog starts from the mode that was just read.
                    set_mode.setMode(devId, (int)mode);
                    Nullable<bool> result = set_mode.ShowDialog();
                    if (result == true)
                    {
                        if (Global.connectStatus)
                        {
                            _smartSDK.SeldeNex_QueryAllDeviceMode();
                            _smartSDK.SeldeNex_AllInputList();
                        }

                        //设备模式
                        SeldeNexModel modelModule = SeldeNexModel.GetInst();
                        int para = 0;
                        // The dialog's result is read back as an int and cast to EnumDeviceMode
                        // for both stores.
                        set_mode.getMode(ref para);

                        modelModule.updateDevMode(devId, (EnumDeviceMode)para);
                        _smartSDK.UpdateDeviceMode(devId, (EnumDeviceMode)para);
                        // Names are matched again before the tree rebuild so the rebuilt nodes
                        // show names for the new mode, and saveDB runs last so it stores the final
                        // state.
                        modelModule.matchDeviceChannelName();
                        updateInputChannelTree();
                        modelModule.saveDB();
                    }
                }
            }
        }

        private void treeMenu_Player_Click(object sender, RoutedEventArgs e)
        {
            StartupUSBPlay();
        }

        /// <summary>
        /// Loads an EDID text file from the Edid folder under the application path and sends it to
        /// the selected device. After each '|' it reads 16 three-character groups and turns the
        /// second and third character of each group into one byte from two hex digits. The packed
        /// bytes and their count go to SeldeNex_setEditData, and a localized OK or FAIL message is
        /// shown. Nothing happens unless a device node is selected, and exceptions are written to
        /// the console.
        /// </summary>
        private void treeMenu_Edid_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openfile = new OpenFileDialog();

                //设备Id
                uint devId = Global.selectedDeviceId;
                if (Global.selectedDeviceFlag)
                {
                    SeldeNexSDK _seldeNexAdapter = SeldeNexSDK.GetInst();
                    string curPath = Global.App_path + "\\Edid";

                    openfile.Title = "EDID";
                    //show edid file in *dat
                    openfile.Filter = "Edid File(.dat)|*.dat";
                    openfile.InitialDirectory = curPath;
                    openfile.Multiselect = false;

                    if (openfile.ShowDialog() == true)
                    {
                        Stream f = openfile.OpenFile();

                        // ch holds the raw file text and ch1 the decoded bytes, 102400 bytes each.
                        byte[] ch = new byte[1024 * 100];
                        byte[] ch1 = new byte[1024 * 100];

                        long len = f.Length;
                        int ch_len = 0;

                        // The whole file is read in one call, and ch_len is the number of bytes
                        // actually read.
                        ch_len = f.Read(ch, 0, (int)len);
                        f.Close();
                        int num = 0;
                        // spl[0] is the byte of the '|' separator in the default encoding.
                        byte[] spl = ASCIIEncoding.Default.GetBytes("|");

                        int start = 0;
                        for (int i = 0; i < ch_len; i++)
                        {
                            if (spl[0] == ch[i])
                            {
                                // start points at the first character after the separator.
                                i++;
                                start = i;
                                for (int j = 0; j < 16; j++)
                                {
                                    // Group j spans start + 3j to start + 3j + 2, and its first
                                    // character is skipped. For the text "| 3C 00" the first group
                                    // gives '3' and 'C' and the second gives '0' and '0'.
                                    byte b1 = ch[start + j * 3 + 1];
                                    byte b2 = ch[start + j * 3 + 2];
                                    // Bytes in the ASCII digit range map to 0 to 9, and every
                                    // other byte is treated as an uppercase letter and mapped from
                                    // 'A' upward to 10; for example 'C' (67) becomes 67 - 65 + 10
                                    // = 12.
                                    if ((b1 >= 48) && (b1 <= 57))
                                    {
                                        b1 -= 48;
                                    }
                                    else
                                    {
                                        b1 -= 65;
                                        b1 += 10;
                                    }
                                    if ((b2 >= 48) && (b2 <= 57))
                                    {
                                        b2 -= 48;
                                    }
                                    else
                                    {
                                        b2 -= 65;
                                        b2 += 10;
                                    }
                                    // The first digit forms the high nibble; "3C" gives 3 << 4 =
                                    // 48, plus 12, which is 60.
                                    ch1[num] = (byte)(b1 << 4);
                                    ch1[num] += (byte)b2;
                                    num++;
                                }
                                // Moves i to start + 47, so the loop's increment resumes scanning
                                // just past the 16th group.
                                i = start + 16 * 3 - 1;
                            }
                        }
                        TipDlg tip = new TipDlg();
                        // num is 16 for each separator found, so a file with eight '|' lines sends
                        // 128 bytes.
                        bool ret = _seldeNexAdapter.SeldeNex_setEditData(devId,ch1, num);

                        string tip_edid;
                        if (ret == true)
                        {
                            tip_edid = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_EDID_OK);
                        }
                        else
                        {
                            tip_edid = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_EDID_FAIL);
                        }

                        tip.SetInfor(tip_edid);
                        tip.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Looks up the container generated for item v and enables it. UpdateLayout runs before
        /// each lookup so the container can exist even if it was not generated yet; the lookup
        /// repeats once per item in subTree.
        /// </summary>
        void ExpandTreeItem(ItemsControl subTree, InputChannel v)
        {
            int amount = subTree.Items.Count;
            for (int i = 0; i < amount; i++)
            {
                subTree.UpdateLayout();
                TreeViewItem subTreeItem = (TreeViewItem)(subTree.ItemContainerGenerator.ContainerFromItem(v));

                if (subTreeItem != null)
                {
                    subTreeItem.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// For every top-level channel node the generated TreeViewItem is looked up and enabled,
        /// and a layout pass is forced when its child containers are not ready. Then its first
        /// child is enabled. Every top-level node whose container exists must have at least one
        /// child, because Childs[0] is read.
        /// </summary>
        void ExpandTree()
        {
            TreeView subTree = this.DeviceSignalTree;
            SeldeNexModel _devModuleTmp = SeldeNexModel.GetInst();

            ObservableCollection<InputChannel> devList = _devModuleTmp.getInputChannelList();
            int subTreeCount = devList.Count;
            for (int i = 0; i < subTreeCount; i++)
            {
                 InputChannel tmp = devList[i];

                TreeViewItem subTreetemp = subTree.ItemContainerGenerator.ContainerFromItem(tmp) as TreeViewItem;

                if (subTreetemp != null)
                {
                    subTreetemp.IsEnabled = true;
                    if (subTreetemp.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        subTreetemp.UpdateLayout();
                    }

                    ExpandTreeItem(subTreetemp, devList[i].Childs[0]);
                }
            }
        }

        /// <summary>
        /// The flag is held while the tree is rebound so the selection change that rebinding causes
        /// does not overwrite the global selection. ExpandTree then re-enables the new containers.
        /// </summary>
        public void updateInputChannelTree()
        {
            m_changedDataFlag = true;

            // Setting null first makes the next assignment a real change even if the model returns
            // the same collection object, so the tree regenerates its containers.
            DeviceSignalTree.ItemsSource = null;

            SeldeNexModel _devModuleTmp = SeldeNexModel.GetInst();

            DeviceSignalTree.ItemsSource = _devModuleTmp.getInputChannelList();

            m_changedDataFlag = false;

            ExpandTree();
        }

        /// <summary>
        /// Queries the input resolution of the selected node's device from the SDK and shows it.
        /// The values start at 0, so 0 by 0 is shown if the call does not fill them.
        /// </summary>
        private void treeMenu_Query_Resolution_Click(object sender, RoutedEventArgs e)
        {
            InputChannel item = DeviceSignalTree.SelectedItem as InputChannel;

            if (item != null)
            {
                uint devId = item.DeviceId;

                SignalResolution query_res = new SignalResolution();

                uint ret_x = 0;
                uint ret_y = 0;
                SeldeNexSDK.GetInst().SeldeNex_GetInputChannelRes( devId, ref ret_x, ref ret_y);
                query_res.SetResolution(ret_x, ret_y);

                query_res.ShowDialog();
            }
        }

        /// <summary>
        /// After the rename dialog is confirmed, a device node is renamed in the model's channel
        /// names and in the name file, both with channel -1. The device name is updated too, and
        /// the device grid is refreshed. A channel node renames only that channel in both stores.
        /// ExpandTree then re-enables the nodes without rebinding.
        /// </summary>
        private void treeMenu_Modify_Name_Click(object sender, RoutedEventArgs e)
        {
            InputChannel item = DeviceSignalTree.SelectedItem as InputChannel;

            if (item != null)
            {
                ModifyNameDlg modify_dlg = new ModifyNameDlg();
                modify_dlg.ChannelName = item.Name;
                Nullable<bool> result = modify_dlg.ShowDialog();
                if (result == true)
                {
                    uint devId = item.DeviceId;
                    int inputChannelId = (int)item.ChannelId;

                    string channel_Name = modify_dlg.ChannelName;

                    NamelistMangr _namelist_dlg = NamelistMangr.GetInst();
                    SeldeNexModel _device_model = SeldeNexModel.GetInst();

                    if (item.Type == NODETYPE.NODETYPE_DEVICE)
                    {
                        devId = item.DeviceId;
                        _device_model.updateInputchannelName(devId, -1, channel_Name);
                        _namelist_dlg.updateChannelNametoFile(devId, -1, channel_Name);
                        _device_model.updateDeviceName(devId, channel_Name);

                        gui.DevicePanel_.UpdateDeviceGridData();
                    }
                    else if (NODETYPE.NODETYPE_CHANNEL == item.Type)
                    {
                        _device_model.updateInputchannelName(devId, inputChannelId, channel_Name);
                        _namelist_dlg.updateChannelNametoFile(devId, inputChannelId, channel_Name);
                    }
                    ExpandTree();
                }
            }

        }

        /// <summary>
        /// On button release the wall view is pointed at the device of the node that is selected at
        /// that moment.
        /// </summary>
        private void signal_tree_PreviewMouseLeftButtonUP(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Released)
            {
                TreeView signal_tree = sender as TreeView;

                if (signal_tree != null)
                {
                    InputChannel item = (InputChannel)signal_tree.SelectedItem;
                    if (item != null)
                    {
                        uint devId = item.DeviceId;
                        int inputChannelId = (int)item.ChannelId;

                        gui.WallView_.SetInputWinByDevId(devId);
                    }
                }
            }
        }

        private void signal_tree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                TreeView signal_tree = sender as TreeView;

                if (signal_tree != null)
                {
                    InputChannel item = (InputChannel)signal_tree.SelectedItem;
                    if (item != null)
                    {
                        uint devId = item.DeviceId;
                        int inputChannelId = (int)item.ChannelId;
                    }
                }
            }
        }

        /// <summary>
        /// Reads section "input" of Data/Language/&lt;lang&gt;.txt under the application path and
        /// sets each label. The fallback text is "dev" for the checkbox and the open and close
        /// buttons, and plain English for the rest.
        /// </summary>
        public void switch_language(string lang)
        {
            string tmpString;
            string langConFile = Global.App_path + "/Data/Language/" + lang + ".txt";
            tmpString = UtilityDll.ReadIniData("input", "keep", "dev", langConFile);
            maintainAspectRatioCheckbox.Content = tmpString;

            tmpString = UtilityDll.ReadIniData("input", "btn_open", "dev", langConFile);
            CreateInput.Content = tmpString;

            tmpString = UtilityDll.ReadIniData("input", "btn_close", "dev", langConFile);
            deleteInputButton.Content = tmpString;

            tmpString = UtilityDll.ReadIniData("input", "btn_usbplayer", "USB Player", langConFile);
            buttonUSBPlay.Content = tmpString;
            
            tmpString = UtilityDll.ReadIniData("input", "sourceSample", "Source Sample", langConFile);
            textBlockSourceSample.Header = tmpString;

            tmpString = UtilityDll.ReadIniData("input", "open_window", "Open Window", langConFile);
            textBlockOpenWindow.Header = tmpString;

            tmpString = UtilityDll.ReadIniData("input", "openWindowMode", "WindowFrame", langConFile);
            openWindowWithFrameCheckbox.Content = tmpString;
        }

        /// <summary>
        /// 启动USB播放器
        /// </summary>
        private void buttonUSBPlay_Click(object sender, RoutedEventArgs e)
        {
            StartupUSBPlay();
        }
        #region USB播放器操作

        /// <summary>
        /// Loops between connecting and playing. Each pass reads the device's USB card address
        /// again, sets it and tries to connect. After a successful connect, a progress window is
        /// shown and the loop ends unless it returns true. The player dialog then opens, also when
        /// the connect failed. Returning true from the player starts another pass, and any other
        /// result ends the loop.
        /// </summary>
        private void StartupUSBPlay()
        {
            uint devId = Global.selectedDeviceId;

            //获取大卡IP地址
            USBDecoderCardModel usbDecoderCard = USBDecoderCardModel.GetInst();
            bool setFlag = true;
            while (setFlag)
            {
                RENTAREN_DEVICE_IP DevIp = new RENTAREN_DEVICE_IP();
                SeldeNexModel.GetInst().GetDevIPAddr(devId, ref DevIp);

                //设置服务器IP
                usbDecoderCard.SetIPAddr(DevIp.UsbCardIP, DevIp.UsbCardPort);

                //检测IP PORT连接
                bool bConnFlag = usbDecoderCard.TryConnectUsb();

                bool? bResult = false;
                if (bConnFlag)
                {
                    //加场景进度条等待,连接大卡成功
                    USBProcessBarWindow userChoiceWin = new USBProcessBarWindow();
                    bResult = userChoiceWin.ShowDialog();
                }

                // Stops only when the connection worked but the progress window was not confirmed;
                // a failed connect goes straight on to the player.
                if ((bConnFlag == true) && (bResult != true))
                {
                    break;
                }

                //准备就绪 启动USB播放器
                PlayerDlg playerDlg = new PlayerDlg();
                playerDlg.SetDeviceId(devId);
                bResult = playerDlg.ShowDialog();

                //重连大卡播放
                if (bResult == true)
                {
                    // A true result from the player repeats the loop, which reconnects before
                    // showing the player again.
                    setFlag = true;
                }
                else
                {
                    setFlag = false;
                }
            }
        }

        /// <summary>
        /// True only when the model returns an input channel for the device and that channel's type
        /// is exactly "NET".
        /// </summary>
        private  bool IsUSBPlayCard(uint devId)
        {
            SMART_INPUT_CHANNEL intf = new SMART_INPUT_CHANNEL();
            if (SeldeNexModel.GetInst().GetDeviceInputChannelById(devId, ref intf))
            {
                if ("NET" == intf.type)
                {
                    return true;
                }
           }
            return false;
        }

        /// <summary>
        /// The button is enabled only for devices that IsUSBPlayCard accepts.
        /// </summary>
        public void SetUSBPlayerContrlEnable(uint devId )
        {
            if (IsUSBPlayCard(devId))
            {
                buttonUSBPlay.IsEnabled = true;
            }
            else
            {
                buttonUSBPlay.IsEnabled = false;
            }         
        }
        #endregion   

        private void buttonPlayerAnimation_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Works only while gui.currentView is set. MediaType_None stops and hides the first player
        /// and hides the control bar. Pictures and videos load the same file into both
        /// MediaElements with uniform stretch and start them. The control bar is shown only for
        /// video, and other media types do nothing.
        /// </summary>
        private void comboBoxSourceSample_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (gui.currentView != null)
            {
                MediaCollection mediaCollectionMgr = MediaCollection.GetInst();
                MediaItem info = (MediaItem)comboBoxSourceSample.SelectedItem;
                // The path is stored for every type, including None, and PlayButton_Click tests
                // its length later.
                m_curFileName = info.AbsPath;
                switch (info.MediaType)
                {
                    case SMK_MediaType.MediaType_None:
                        {
                            //停止播放
                            Global.bPlaying = false;
                            // Only mediaElementSample is stopped and hidden here;
                            // mediaElementSample2 keeps its content.
                            if (mediaElementSample != null)
                            {
                                mediaElementSample.Stop();
                                mediaElementSample.Visibility = System.Windows.Visibility.Hidden;
                                toggleBtnPlay.IsChecked = false;
                            }
                            media_control_bar.Visibility = System.Windows.Visibility.Hidden;
                        }
                        break;
                    case SMK_MediaType.MediaType_PIC:
                        {
                            m_playSourceType = (int)SMK_MediaType.MediaType_PIC;
                            Global.bPlaying = true;
                            toggleBtnPlay.IsChecked = true;
                            if (mediaElementSample != null)
                            {
                                // Pictures go through MediaElement as well, which is why Play is
                                // called for them.
                                mediaElementSample.Source = new System.Uri(info.AbsPath);
                                mediaElementSample.Stretch = Stretch.Uniform;
                                mediaElementSample.Visibility = System.Windows.Visibility.Visible;
                                mediaElementSample.Play();

                                mediaElementSample2.Source = new System.Uri(info.AbsPath);
                                mediaElementSample2.Stretch = Stretch.Uniform;
                                mediaElementSample2.Visibility = System.Windows.Visibility.Visible;
                                mediaElementSample2.Play();
                                media_control_bar.Visibility = System.Windows.Visibility.Hidden;
                            }
                        }
                        break;
                    case SMK_MediaType.MediaType_Video:
                        {
                            m_playSourceType = (int)SMK_MediaType.MediaType_Video;
                            Global.bPlaying = true;
                            toggleBtnPlay.IsChecked = true;
                            if (mediaElementSample != null)
                            {
                                mediaElementSample.Source = new System.Uri(info.AbsPath);
                                mediaElementSample.Stretch = Stretch.Uniform;
                                mediaElementSample.Visibility = System.Windows.Visibility.Visible;
                                mediaElementSample.Play();

                                mediaElementSample2.Source = new System.Uri(info.AbsPath);
                                mediaElementSample2.Stretch = Stretch.Uniform;
                                mediaElementSample2.Visibility = System.Windows.Visibility.Visible;
                                mediaElementSample2.Play();
                                 media_control_bar.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                        break;
                    default:
                        {
                        }
                        break;
                }            
            }
        }

        /// <summary>
        /// 视频结束后重播
        /// </summary>
        private void mediaElementSample_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Stop returns the position to the start, so Play then loops the clip.
            if (mediaElementSample != null)
            {
                mediaElementSample.Stop();
                mediaElementSample.Play();
            }
        }

        /// <summary>
        /// 视频打开后获取视频总时长
        /// </summary>
        private void mediaElementSample_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (mediaElementSample != null)
            {
                // NaturalDuration has no TimeSpan until the media reports one, and then the
                // previous total is kept. Only the hours component is counted, so whole days are
                // dropped; 1:01:01 gives 3661.
                Duration duration = mediaElementSample.NaturalDuration;
                if (duration.HasTimeSpan)
                {
                    m_totalVideoTime = duration.TimeSpan.Hours * 3600 +
                       duration.TimeSpan.Minutes * 60 +
                       duration.TimeSpan.Seconds;
                }
            }
        }

        /// <summary>
        /// The toggle's new state decides the action. Checked shows and plays mediaElementSample
        /// and sets Global.bPlaying, and unchecked pauses it. Both need a stored path of more than
        /// one character, and the second MediaElement is not touched.
        /// </summary>
        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            if (mediaElementSample != null)
            {
                var isChecked = toggleBtnPlay.IsChecked;
                if (isChecked == true)
                {
                    if (m_curFileName.Length > 1)
                    {
                        mediaElementSample.Visibility = System.Windows.Visibility.Visible;
                        if (Global.bPlaying == true)
                        {
                            mediaElementSample.Play();
                        }
                        else
                        {
                            Global.bPlaying = true;
                            mediaElementSample.Play();
                        }
                    }
                }
                else
                {
                    if (m_curFileName.Length > 1)
                    {
                        mediaElementSample.Pause();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the playing flag, unchecks the toggle, and stops and hides the first
        /// MediaElement; the second element and the control bar keep their state.
        /// </summary>
        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            if (mediaElementSample != null)
            {
                Global.bPlaying = false;
                toggleBtnPlay.IsChecked = false;
                mediaElementSample.Stop();
                mediaElementSample.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Only for video and only while the bar is not already shown. The bar's Margin is animated
        /// over 0.3 s from a top of 50 to a top of -40, sliding it up by 90 units, and the bar is
        /// made visible.
        /// </summary>
        private void MediaBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            if ((int)SMK_MediaType.MediaType_Video == m_playSourceType
                && !m_bShowControlBar
                )
            {

                m_bShowControlBar = true;

                ThicknessAnimation ta = new ThicknessAnimation();
                Thickness Begin = new Thickness();
                Thickness End = new Thickness();
                Begin.Left = 10;
                Begin.Right = 10;
                Begin.Top = 50;
                Begin.Bottom = 1;

                End.Left = 10;
                End.Right = 10;
                End.Top = -40;
                End.Bottom = 1;

                ta.From = Begin;
                ta.To = End;
                ta.Duration = TimeSpan.FromSeconds(0.3);

                media_control_bar.BeginAnimation(System.Windows.FrameworkElement.MarginProperty, ta);

                media_control_bar.Visibility = System.Windows.Visibility.Visible;
            }

        }

        /// <summary>
        /// Only for video. The pointer is compared with the smaller of the element's declared and
        /// actual size. A declared Width or Height that is NaN (auto) fails the &gt;= test, so the
        /// actual size is used. A 1-unit margin counts as outside; for example with an ActualWidth
        /// of 320, X = 319.5 is outside. Only then does the bar slide back down.
        /// </summary>
        private void mediaElementSample_MouseLeave(object sender, MouseEventArgs e)
        {
            if ((int)SMK_MediaType.MediaType_Video != m_playSourceType)
            {
                return;
            }

            if (mediaElementSample != null)
            {
                Point relativePoint = e.GetPosition(mediaElementSample);

                //料1px的移位误差
                double height = mediaElementSample.Height;
                double width = mediaElementSample.Width;

                double relativeHeight = mediaElementSample.ActualHeight;
                double relativeWidth = mediaElementSample.ActualWidth;

                width = (relativeWidth >= width) ? width : relativeWidth;
                height = (relativeHeight >= height) ? height : relativeHeight;


                if (relativePoint.Y >= height - 1
                    || relativePoint.Y < 0
                    || relativePoint.X >= width - 1
                    || relativePoint.X < 0)
                {

                    // Clearing the flag lets the next MouseEnter slide the bar in again.
                    m_bShowControlBar = false;

                    ThicknessAnimation ta = new ThicknessAnimation();
                    ta.Duration = TimeSpan.FromSeconds(0.3);

                    Thickness Begin = new Thickness();
                    Thickness End = new Thickness();

                    Begin.Left = 10;
                    Begin.Right = 10;
                    Begin.Top = -40;
                    Begin.Bottom = 10;
                    End.Left = 10;
                    End.Right = 10;
                    End.Top = 50;
                    End.Bottom = 10;

                    ta.From = Begin;
                    ta.To = End;

                    // The reverse animation takes the top margin from -40 back to 50 over 0.3 s,
                    // and the bar's Visibility is left as it was.
                    media_control_bar.BeginAnimation(System.Windows.FrameworkElement.MarginProperty, ta);
                }
            }
        }
      

    }

}
