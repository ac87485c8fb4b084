/*
 * Keeps a form of monitor properties (manufacturer, model, resolution, refresh rate, dot pitch,
 * bezels) and turns it into Monitor objects on the shared gui.displayWall. Monitors come from a
 * 2x2 selection grid, from the SDK's list of LED output channels, or from rewriting the entries of
 * monitors already on the wall. createMonitorEntryFromTable is the common reader of the form; it
 * returns null when the manufacturer or model text is empty, and the grid builder and the apply
 * methods then do nothing. Wall positions are monitor centres, reached from a top-left corner by
 * adding half the screen plus a bezel. synLedOutputParam goes the other way: it turns each wall
 * monitor back into an output channel for its device, four output ids per device, and persists
 * nothing itself. A background thread can step every monitor through the angles by way of the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using XSpliteS.Model;
using XSpliteS.Commun;
using XSpliteS.GUII.Dlg;
using Monitor = XSpliteS.Model.Monitor;

namespace XSpliteS.GUII
{
    /// <summary>
    /// MonitorsPanel.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorsPanel : UserControl
    {
        /// <summary>
        /// Records which grid cell produced which monitor, so UpdateSelectGrid can free the cell
        /// again when it is told that monitor's id.
        /// </summary>
        public struct SELECTED_GRID
        {
            public int row;
            public int col;
            /// <summary>
            /// Taken from monitor.Id after the monitor has been added to the wall, and matched
            /// against the id passed to UpdateSelectGrid.
            /// </summary>
            public int id;
        }

        #region 成员变量

        /// <summary>
        /// The grid is 2 by 2. Several loops below use the literal 2, and image tags are computed
        /// as row * 2 + col, so these constants, those literals and the tag formula have to change
        /// together.
        /// </summary>
        private const int const_row_count = 2;
        private const int const_column_count = 2;
        /// <summary>
        /// Selection flag per cell, indexed [row, col], true while the cell is picked. Cleared by
        /// update_background_image_(false), clearGridButton_Click, UpdateAllGrid and, per monitor,
        /// UpdateSelectGrid.
        /// </summary>
        bool[,] b_monitorSelectGrid = new bool[const_row_count, const_column_count];
        /// <summary>
        /// Cells that became monitors in createWallFromGrid. Entries are appended there and removed
        /// by UpdateSelectGrid, clearGridButton_Click and UpdateAllGrid.
        /// </summary>
        public List<SELECTED_GRID> m_selectedList = new List<SELECTED_GRID>();
        /// <summary>
        /// Both URIs are built once in the constructor as absolute paths under Global.App_path and
        /// reused each time a cell image is switched.
        /// </summary>
        Uri m_urlSelectedGrid;
        Uri m_urlUnSelectedGrid;
        /// <summary>
        /// Filled by switch_language and shown as the question in the confirm dialog of
        /// addToDatabaseButton_Click.
        /// </summary>
        private string m_labelFacturer_Model_save = "";
        //旋转
        private Thread m_thread;
        /// <summary>
        /// Written on the UI thread by btn_start_Click and btn_stop_Click, and read by LoopThread
        /// on the worker thread before every rotation step.
        /// </summary>
        public bool m_stopRotate;
        /// <summary>
        /// The angle LoopThread applies next. It runs from 0 to 359, with 360 folded back to 0, and
        /// clearGridButton_Click resets it to 0.
        /// </summary>
        public int m_currentAngle;
        /// <summary>
        /// Signature used by AsynSaveLayout to run AsynSaveLayoutMethod through delegate
        /// BeginInvoke.
        /// </summary>
        public delegate string AsySaveSceneDelegate(object data);

        #endregion

        #region 接口

        /// <summary>
        /// Every later line touches named XAML controls, so InitializeComponent has to run first.
        /// </summary>
        public MonitorsPanel()
        {
            InitializeComponent();
            // switch_language assigns control contents, which exist only after
            // InitializeComponent.
            switch_language(Global.languageId);
            // The resolution and refresh boxes are shown but not edited by hand;
            // UpdateMonitorPanel, UpdateMonitorPanel2 and updateMonitorProperties fill them from
            // code.
            resolutionWidth.IsEnabled = false;
            resolutionHeight.IsEnabled = false;
            refreshRate.IsEnabled = false;
            int i, j;
            for (i = 0; i < const_row_count; i++)
            {
                for (j = 0; j < const_column_count; j++)
                {
                    b_monitorSelectGrid[i, j] = false;
                }
            }
            // The image paths are appended to Global.App_path, so the image files must lie in its
            // Images folder.
            string  imagePath = @"\Images\monitor.png";
            String url = Global.App_path + imagePath;
            m_urlSelectedGrid = new Uri(
                url,
                UriKind.Absolute);
            url = Global.App_path+ @"\Images\Inactive.jpg";
            m_urlUnSelectedGrid = new Uri(
                url,
                UriKind.Absolute);

            setEnableSelectSingleMonitor(false);
            // Only with gui.version 3 can the user type any angle into rotateAllAngle; otherwise
            // the combo box offers only its own items.
            if (gui.version == 3)
            {
                rotateAllAngle.IsEditable = true;
            }
            else
            {
                rotateAllAngle.IsEditable = false; //默认不可编辑
            }


        }

        //1x2,2X1 功能的实现

        public void createWallFromGrid()
        {
            // Reads the form once and builds one monitor per selected cell from that entry. When
            // the manufacturer or model text is empty, the wall is left as it was.
            MonitorEntry monitorEntry = createMonitorEntryFromTable();
            if (monitorEntry == null)
            {
                return;
            }
            // add all monitors to wall
            double monitorWidth = monitorEntry.bezelLeft + monitorEntry.bezelRight;
            double monitorHeight = monitorEntry.bezelTop + monitorEntry.bezelBottom;
            int rotationAngle = Global.dropdownMonitorRotation;
            // At 90 or 270 degrees the footprint turns, so the width is taken from the screen
            // height plus the top and bottom bezels. Example: screen 500 x 300 with every bezel 5
            // gives a footprint of 510 x 310 at 0 degrees and 310 x 510 at 90 degrees.
            double screenWidthBezel = rotationAngle % 180 == 0 ? monitorEntry.screenWidth + monitorWidth : monitorEntry.screenHeight + monitorHeight;
            double screenHeightBezel = rotationAngle % 180 == 0 ? monitorEntry.screenHeight + monitorHeight : monitorEntry.screenWidth + monitorWidth;

            //根据grid的实际情况确定屏幕窗口的高度
            int rowCount = 0;
            int colCount = 0;
            int gap = 0;
            int row = 0;
            int col = 0;
            // col_num counts selected cells in each row, and row_num counts selected cells in each
            // column. Both are sized by the grid constants, which are equal.
            int[] col_num = new int[const_column_count];
            int[] row_num = new int[const_row_count];
            for (row = 0; row < 2; row++)
            {
                col_num[row] = 0;
            }
            for (col = 0; col < 2; col++)
            {
                row_num[col] = 0;
            }

            // After this loop col_num[row] holds the number of picked cells in that row, 0 to 2.
            for (row = 0; row < const_row_count; row++)
            {
                for (col = 0; col < const_column_count; col++)
                {
                    if (b_monitorSelectGrid[row, col])
                    {
                        col_num[row] = col_num[row] + 1;
                    }
                }
            }
            // After this loop row_num[col] holds the number of picked cells in that column, 0 to
            // 2.
            for (col = 0; col < const_column_count; col++)
            {
                for (row = 0; row < const_row_count; row++)
                {
                    if (b_monitorSelectGrid[row, col])
                    {
                        row_num[col] = row_num[col] + 1;
                    }

                }
            }

      

            // rowCount and colCount count the rows and columns that hold at least one pick.
            // Example: picks at (0,0) and (0,1) give col_num [2,0] and row_num [1,1], so rowCount
            // is 1 and colCount is 2.
            for (col = 0; col < const_column_count; col++)
            {
                if (col_num[col] > 0)
                {
                    rowCount = rowCount + 1;
                }
            }
            for (col = 0; col < const_column_count; col++)
            {
                if (row_num[col] > 0)
                {
                    colCount = colCount + 1;
                }
            }

            // The new block is placed to the right of the existing wall, starting at its max x. y
            // is chosen so that rowCount footprints end at the wall's max y. Example: max y 1000,
            // rowCount 1 and footprint height 310 give y 690, since gap is 0.
            Rectangle wall = gui.displayWall.getPhysicalBounds();
            double x = wall.max.x;
            double y = wall.max.y - rowCount * (screenHeightBezel + gap) + gap;

            // Moves from the block's top-left corner to the first monitor's centre: half the
            // rotated screen plus whichever bezel lies on the left and on the top after rotation.
            // Example at 0 degrees with a 500 x 300 screen and bezels 5: x grows by 255 and y by
            // 155, so y 690 becomes 845. An angle outside these four cases leaves the corner
            // itself as the centre.
            switch (rotationAngle)
            {
                case 0:
                    x += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                    y += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                    break;

                case 90:
                    x += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                    y += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                    break;

                case 180:
                    x += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                    y += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                    break;

                case 270:
                    x += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                    y += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                    break;
            }

            int iOldCount = 0;
            iOldCount = gui.displayWall.getMonitorCount();
            int id = iOldCount;
            // Cells are visited row by row, so monitors join the wall in the order (0,0), (0,1),
            // (1,0), (1,1). Each centre is shifted by whole footprints using the cell's own grid
            // row and column.
            for (row = 0; row < const_row_count; row++)
            {
                for (col = 0; col < const_column_count; col++)
                {
                    if (b_monitorSelectGrid[row, col])
                    {
                        id++;
                        // All monitors share the form's entry, the dropdown rotation and the
                        // form's pitch, and are created without mirroring.
                        Monitor monitor = new Monitor(new Vec2(0, 0)
                        {
                            x = x + col * (screenWidthBezel + gap),
                            y = y + row * (screenHeightBezel + gap)
                        }, rotationAngle, false, monitorEntry.DotPitch, 0);
                        monitor.setMonitorEntry(monitorEntry);
                        gui.displayWall.addMonitor(monitor);
                        // monitor.Id is read after addMonitor. Device numbers group ids in fours:
                        // id 5 gives (4 / 4) + 1 = 2, and id 4 gives 1.
                        monitor.devId = ((monitor.Id - 1) / 4) + 1;    //第几设备卡出

                        // Remembering the cell with the monitor id lets UpdateSelectGrid free the
                        // cell when that monitor is handled later.
                        SELECTED_GRID grid = new SELECTED_GRID();
                        grid.row =row;
                        grid.col = col;
                        grid.id = (int)monitor.Id;
                        m_selectedList.Add(grid);
                        
                    }
                }
            }
        }

        public void UpdateMonitorPanel2()
        {
            // Reads device 1's active resolution. The width and height boxes change only when the
            // resolution list holds an entry with exactly that size. Unlike UpdateMonitorPanel,
            // this leaves the combo selection as it was.
            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
            SMART_RESOLUTIONEX val = new SMART_RESOLUTIONEX();
            uint devId = 1;
            if (nSeldeNexSDK.GetDeviceResolution(devId, ref val))
            {
                ObservableCollection<ResolutionFile.PIXEL_INFO> reslist = ResolutionFile.GetInst().GetResolutionList();
                for (int index = 0; index < reslist.Count; index++)
                {
                    ResolutionFile.PIXEL_INFO nPixelInfo;
                    nPixelInfo = reslist[index];
                    // Both active sizes have to match the list entry; the first match wins.
                    if (nPixelInfo.DE_LENGTH == val.act_hsize && nPixelInfo.DE_HEIGHT == val.act_vsize)
                    {
                        resolutionWidth.Text = val.act_hsize.ToString();
                        resolutionHeight.Text = val.act_vsize.ToString();
                        break;
                    }
                }
            }
        }

        public void UpdateMonitorPanel()
        {
            // The combo is enabled first, whatever the device read gives below.
            combox_resolutionList.IsEnabled = true;
            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
            SMART_RESOLUTIONEX val = new SMART_RESOLUTIONEX();
            uint devId = 1;
            // Uses the first device, counting from 1, whose GetDeviceMode returns 0. When none
            // does, devId stays 1.
            for (uint index = 0; index < SeldeNexModel.GetInst().GetDeviceCount(); index++)
            {
                uint id = index + 1;
                if (SeldeNexSDK.GetInst().GetDeviceMode(id) == 0)
                {
                    devId = id;
                    break;
                }
            }

            // On a successful read, the combo moves to the first list entry with the device's
            // active size, and the boxes show the device values. With no such entry, neither the
            // combo nor the boxes change.
            if (nSeldeNexSDK.GetDeviceResolution(devId, ref val))
            {
                ResolutionFile resolutionMrg = ResolutionFile.GetInst();
                ObservableCollection<ResolutionFile.PIXEL_INFO> reslist = resolutionMrg.GetResolutionList();
                for (int index = 0; index < reslist.Count; index++)
                {
                    ResolutionFile.PIXEL_INFO nPixelInfo;
                    nPixelInfo = reslist[index];
                    if (nPixelInfo.DE_LENGTH == val.act_hsize && nPixelInfo.DE_HEIGHT == val.act_vsize)
                    {
                        combox_resolutionList.SelectedIndex = index;
                        resolutionWidth.Text = val.act_hsize.ToString();
                        resolutionHeight.Text = val.act_vsize.ToString();
                        break;

                    }
                }
            }
            else
            {
                // When the device read fails, the boxes show the size of the combo's current item
                // instead; with no item selected they keep their text.
                ResolutionFile.PIXEL_INFO nPixelInfo;
                nPixelInfo = combox_resolutionList.SelectedItem as ResolutionFile.PIXEL_INFO;
                if (nPixelInfo != null)
                {
                    resolutionWidth.Text = (nPixelInfo.DE_LENGTH).ToString();
                    resolutionHeight.Text = (nPixelInfo.DE_HEIGHT).ToString();
                }
            }
            for (int i = nSeldeNexSDK.m_smartOutputChannel.Count, ledOutputChannelIndex = 0; ledOutputChannelIndex < i; ledOutputChannelIndex++)
            {
                SMART_LED_OUTPUTCHANNEL ledOutputChannel = nSeldeNexSDK.m_smartOutputChannel[ledOutputChannelIndex];
                {
                    return;
                }
            }
        }

        //demo
        public void createWallFromTableData_demo()
        {
            // Creates no monitors. It gives every monitor already on the wall a new entry built
            // from the form, so their positions and ids stay as they are and no two monitors share
            // an entry object.
            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
            MonitorEntry monitorEntry = null;
            for (int iMonitor = gui.displayWall.monitors.Count, index1 =0; index1 < iMonitor; index1++)
            {
                Monitor monitor = gui.displayWall.monitors[index1];
                monitorEntry = new MonitorEntry();
                monitorEntry.manufacturer = manufacturer.Text;
                monitorEntry.model = model.Text;
    
                monitorEntry.bezelLeft = bezelLeft.getValue();
                monitorEntry.bezelBottom = bezelBottom.getValue();
                monitorEntry.bezelTop = bezelTop.getValue();
                monitorEntry.bezelRight = bezelRight.getValue();
                // string_to_int_value uses int.Parse, so refresh or resolution text such as
                // "59.94" throws here. Monitors handled before the throw keep their new entries.
                monitorEntry.refreshRate =  string_to_int_value(refreshRate.Text);
                double pitch = 0.0;
                {
                    pitch = dotPitch.getValue();
                    monitorEntry.resolutionWidth =  string_to_int_value(resolutionWidth.Text);
                    monitorEntry.resolutionHeight =  string_to_int_value(resolutionHeight.Text);
                    monitorEntry.DotPitch = pitch;
                    // Only visible monitors get a screen size of pitch times pixels. Example:
                    // pitch 0.5 and 1920 pixels give 960, passed through utility.correctDouble.
                    // Invisible monitors get an entry whose screen sizes are not set here.
                    if (monitor.IsVisual())
                    {
                        double dwidth = utility.correctDouble( (pitch * monitorEntry.resolutionWidth));
                        monitorEntry.screenWidth = dwidth;
                        dwidth =utility.correctDouble( (pitch * monitorEntry.resolutionHeight));
                        monitorEntry.screenHeight = dwidth;
                    }
                   
                    
                }
                monitor.dotPitch = monitorEntry.DotPitch;

                // The device number is derived from the monitor's id in groups of four, as in
                // createWallFromGrid.
                monitor.devId = ((monitor.Id - 1) / 4) + 1;    //第几设备卡出
                //设置数据
                monitor.setMonitorEntry(monitorEntry);

            }
        }

        // from data entry table
        public void createWallFromTableData()
        {

            // Clears the wall and builds one monitor per SDK output channel. Size and bezels come
            // from the form, while position, rotation, mirroring, display mode, device and channel
            // come from the channel. Every monitor therefore gets the form's resolution.
            gui.displayWall.removeMonitorAll();
            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
            MonitorEntry monitorEntry = null;
            for (int index1 = nSeldeNexSDK.m_smartOutputChannel.Count, ledOutputChannelIndex = 0; ledOutputChannelIndex < index1; ledOutputChannelIndex++)
            {
                bool bInputValid = true;
                SMART_LED_OUTPUTCHANNEL ledOutputChannel = nSeldeNexSDK.m_smartOutputChannel[ledOutputChannelIndex];
                // A channel measuring at most 1 pixel in either direction still becomes a monitor,
                // but that monitor is hidden with SetInvisible before it joins the wall.
                if(ledOutputChannel.v_size <= 1 || ledOutputChannel.h_size <= 1)
                {
                    bInputValid = false;
                }

                double pitch = 0.0;
                {
                    pitch = dotPitch.getValue();
                    monitorEntry = new MonitorEntry();
                    monitorEntry.manufacturer = manufacturer.Text;
                    monitorEntry.model = model.Text;
    

                    monitorEntry.bezelLeft = bezelLeft.getValue();
                    monitorEntry.bezelBottom = bezelBottom.getValue();
                    monitorEntry.bezelTop = bezelTop.getValue();
                    monitorEntry.bezelRight = bezelRight.getValue();
                    monitorEntry.refreshRate = string_to_int_value(refreshRate.Text);

                    ledOutputChannel.vScreemEdge.bezelLeft = monitorEntry.bezelLeft;
                    ledOutputChannel.vScreemEdge.bezelRight = monitorEntry.bezelRight;
                    ledOutputChannel.vScreemEdge.bezelTop = monitorEntry.bezelTop;
                    ledOutputChannel.vScreemEdge.bezelBottom = monitorEntry.bezelBottom;
                    ledOutputChannel.pix_hsize = pitch;
                    monitorEntry.resolutionWidth = string_to_int_value(resolutionWidth.Text);;
                    monitorEntry.resolutionHeight = string_to_int_value(resolutionHeight.Text);
                    monitorEntry.DotPitch = pitch;
                    // Example: a form pitch of 0.9375 with a width of 1920 gives a screen width of
                    // 1800, and 1080 rows give 1012.5.
                    monitorEntry.screenWidth = pitch * monitorEntry.resolutionWidth;
                    monitorEntry.screenHeight = pitch * monitorEntry.resolutionHeight;

                }
                uint rotation = 0;
                double x = ledOutputChannel.p_hpos_f - monitorEntry.bezelLeft, y = ledOutputChannel.p_vpos_f - monitorEntry.bezelTop;
                // rotation is fixed at 0, so only case 0 runs and the channel's own rotation is
                // passed to the Monitor instead. The result is x = p_hpos_f + screenWidth/2, since
                // the bezel subtracted above is added back.
                switch (rotation)
                {
                    case 0:
                        x += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                        y += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                        break;

                    case 90:
                        x += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                        y += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                        break;

                    case 180:
                        x += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                        y += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                        break;

                    case 270:
                        x += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                        y += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                        break;
                }
                Vec2 position = new Vec2(0, 0)
                {
                    x = x,
                    y = y
                };
                // The position is computed as if unrotated, and the channel's own rotation, mirror
                // flag (1 means mirrored) and display mode go to the Monitor constructor.
                Monitor monitor = new Monitor(position, (int)ledOutputChannel.rotation, ledOutputChannel.mirror == 1 ? true : false, monitorEntry.DotPitch, ledOutputChannel.displayMode);
                // devId has to be set before the Id line, which reads it. Example: devId 2 and
                // phy_ch 3 give (2 - 1) * 4 + ((3 - 1) % 4 + 1) = 7, and phy_ch 5 wraps back to 1,
                // giving 5.
                monitor.devId = ledOutputChannel.devId;
                monitor.setMonitorEntry(monitorEntry);
                // The output id from device and channel, as the other builders set it.
                monitor.Id = ((monitor.devId - 1) * 4) + (((ledOutputChannel.phy_ch - 1) % 4) + 1);
                // Hiding happens after the entry is set and before addMonitor, so the wall
                // receives the monitor already invisible.
                if(bInputValid == false)
                {
                    monitor.SetInvisible();
                }
                gui.displayWall.addMonitor(monitor);
            }
        }

        //根据实际接口信息生成视窗
        //demo
        public void createWallFromSmartData_demo()
        {
            // Updates the monitors already on the wall in place. Each one gets the form's
            // resolution, and its screen size is recomputed with its own dotPitch. Unlike
            // string_to_int_value, int.Parse also throws on empty box text.
            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
            for (int index1 = gui.displayWall.monitors.Count, monitorIndex = 0; monitorIndex < index1; monitorIndex++)
            {
                Monitor monitor = gui.displayWall.monitors[monitorIndex];
                monitor.resolutionWidth = int.Parse(resolutionWidth.Text);
                monitor.resolutionHeight = int.Parse(resolutionHeight.Text);
                monitor.screenWidth = utility.correctDouble( monitor.dotPitch * (monitor.resolutionWidth));
                monitor.screenHeight = utility.correctDouble(monitor.dotPitch * (monitor.resolutionHeight));
                // The device number is again derived from the id in groups of four.
                monitor.devId = ((monitor.Id - 1) / 4) + 1;    //第几设备卡出
            }
        }

        //从smart桌面布局文件获取数据
        public void createWallFromPreLayoutFile()
        {
          
            // Clears the wall and rebuilds it from the output channels. Every geometric value
            // comes from the channel: bezels from vScreemEdge, pitch from pix_hsize and resolution
            // from h_size and v_size. Only manufacturer, model and refresh rate come from the
            // form.
            gui.displayWall.removeMonitorAll();
            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
            MonitorEntry monitorEntry = null;
            for (int index1 = nSeldeNexSDK.m_smartOutputChannel.Count, ledOutputChannelIndex = 0; ledOutputChannelIndex < index1; ledOutputChannelIndex++)
            {
                SMART_LED_OUTPUTCHANNEL ledOutputChannel = nSeldeNexSDK.m_smartOutputChannel[ledOutputChannelIndex];
                {
                    monitorEntry = new MonitorEntry();
                    monitorEntry.manufacturer = manufacturer.Text;
                    monitorEntry.model = model.Text;


                    monitorEntry.bezelLeft = bezelLeft.getValue();
                    monitorEntry.bezelBottom = bezelBottom.getValue();
                    monitorEntry.bezelTop = bezelTop.getValue();
                    monitorEntry.bezelRight = bezelRight.getValue();

                    monitorEntry.bezelLeft = ledOutputChannel.vScreemEdge.bezelLeft;
                    monitorEntry.bezelBottom = ledOutputChannel.vScreemEdge.bezelBottom;
                    monitorEntry.bezelTop = ledOutputChannel.vScreemEdge.bezelTop;
                    monitorEntry.bezelRight = ledOutputChannel.vScreemEdge.bezelRight;
                    monitorEntry.refreshRate = string_to_int_value(refreshRate.Text);
                    // Example: pitch 1.25 with h_size 384 and v_size 192 gives a screen of 480 x
                    // 240.
                    monitorEntry.DotPitch = ledOutputChannel.pix_hsize;
                    monitorEntry.resolutionWidth = (int)ledOutputChannel.h_size;
                    monitorEntry.resolutionHeight = (int)ledOutputChannel.v_size;
                    double pitch = monitorEntry.DotPitch;
                    double dWidth = pitch * monitorEntry.resolutionWidth;
                    monitorEntry.screenWidth = dWidth;
                    dWidth = pitch * monitorEntry.resolutionHeight;
                    monitorEntry.screenHeight = dWidth;

                }
                uint rotation = 0;
                double x = ledOutputChannel.p_hpos_f - monitorEntry.bezelLeft, y = ledOutputChannel.p_vpos_f - monitorEntry.bezelTop;
                switch (rotation)
                {
                    case 0:
                        x += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                        y += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                        break;

                    case 90:
                        x += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                        y += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                        break;

                    case 180:
                        x += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                        y += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                        break;

                    case 270:
                        x += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                        y += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                        break;
                }
                Vec2 position = new Vec2(0, 0)
                {
                    x = x,
                    y = y
                };
                Monitor monitor = new Monitor(position, (int)ledOutputChannel.rotation, ledOutputChannel.mirror == 1 ? true : false, monitorEntry.DotPitch, ledOutputChannel.displayMode);
                monitor.devId = ledOutputChannel.devId;
                monitor.setMonitorEntry(monitorEntry);
                // Same id formula as createWallFromTableData, so channels 1 to 4 of device 2
                // become ids 5 to 8.
                monitor.Id = ((monitor.devId - 1) * 4) + (((ledOutputChannel.phy_ch - 1) % 4) + 1);
                gui.displayWall.addMonitor(monitor);
            }
        }

        //根据实际接口信息生成视窗
        //智能桌面布局
        public void createWallFromSmartData2()
        {
            // Builds the wall from the output channels like createWallFromSmartData, except that
            // the resolution is always read from device 1 and the id is not wrapped. devId 1 with
            // phy_ch 5 gives id 5 here, where the wrapping formula gives 1.
            gui.displayWall.removeMonitorAll();
            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
            MonitorEntry monitorEntry = null;
            int total = nSeldeNexSDK.m_smartOutputChannel.Count;
            double screenHeight=0;
            for (int index = 0; index < total; index++)
            {
                SMART_LED_OUTPUTCHANNEL ledOutputChannel = nSeldeNexSDK.m_smartOutputChannel[index];
                {
                    monitorEntry = new MonitorEntry();
                    monitorEntry.manufacturer = manufacturer.Text;
                    monitorEntry.model = model.Text;
                    if (ledOutputChannel.h_size <= 0 || ledOutputChannel.v_size <= 0)
                    {
                        monitorEntry.bezelLeft = monitorEntry.bezelBottom = 0;
                        monitorEntry.bezelTop = monitorEntry.bezelRight = 0;

                    }
                    monitorEntry.bezelLeft = ledOutputChannel.vScreemEdge.bezelLeft;
                    monitorEntry.bezelBottom = ledOutputChannel.vScreemEdge.bezelBottom;
                    monitorEntry.bezelTop = ledOutputChannel.vScreemEdge.bezelTop;
                    monitorEntry.bezelRight = ledOutputChannel.vScreemEdge.bezelRight;
                    // The form's pitch is the default. The connected branch below replaces it with
                    // the channel's pix_hsize.
                    monitorEntry.refreshRate = string_to_int_value(refreshRate.Text);
                    monitorEntry.DotPitch = dotPitch.getValue();
                    // When connected, the resolution comes from the device and the pitch from the
                    // channel. Otherwise the resolution comes from the channel and the pitch from
                    // the form.
                    if (Global.connectStatus)
                    {
                        SMART_RESOLUTIONEX val = new SMART_RESOLUTIONEX();
                        nSeldeNexSDK.GetDeviceResolution(1, ref val);
                        monitorEntry.resolutionWidth = val.act_hsize;
                        monitorEntry.resolutionHeight = val.act_vsize;
                        double pitch = ledOutputChannel.pix_hsize;
                        monitorEntry.DotPitch = pitch;
                        // A channel of at most 1 pixel in either direction is sized from its own
                        // h_size and v_size instead of the device resolution. Example: pitch 2
                        // with h_size 1 and v_size 0 gives 2 x 0.
                        if (ledOutputChannel.h_size <= 1 || ledOutputChannel.v_size <= 1)
                        {
                            monitorEntry.screenWidth = pitch * ledOutputChannel.h_size;
                            monitorEntry.screenHeight = pitch * ledOutputChannel.v_size;
                        }
                        else
                        {
                            monitorEntry.screenWidth = pitch * monitorEntry.resolutionWidth;
                            monitorEntry.screenHeight = pitch * monitorEntry.resolutionHeight;
                        }
                    }
                    else
                    {
                        monitorEntry.resolutionWidth = (int)ledOutputChannel.h_size;
                        monitorEntry.resolutionHeight = (int)ledOutputChannel.v_size;
                        double pitch = monitorEntry.DotPitch;
                        // The local screenHeight is reused as a scratch value, holding the width
                        // first.
                        screenHeight = pitch * monitorEntry.resolutionWidth;
                        monitorEntry.screenWidth = screenHeight;
                        screenHeight = pitch * monitorEntry.resolutionHeight;
                        monitorEntry.screenHeight = screenHeight;
                    }

                }
                uint rotation = 0;
                double x = ledOutputChannel.p_hpos_f - monitorEntry.bezelLeft, y = ledOutputChannel.p_vpos_f - monitorEntry.bezelTop;
                switch (rotation)
                {
                    case 0:
                        x += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                        y += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                        break;

                    case 90:
                        x += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                        y += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                        break;

                    case 180:
                        x += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                        y += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                        break;

                    case 270:
                        x += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                        y += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                        break;
                }
                Vec2 position = new Vec2(0, 0)
                {
                    x = x,
                    y = y
                };
                Monitor monitor = new Monitor(position, (int)ledOutputChannel.rotation, ledOutputChannel.mirror == 1 ? true : false, monitorEntry.DotPitch, ledOutputChannel.displayMode);
                monitor.devId = ledOutputChannel.devId;
                monitor.setMonitorEntry(monitorEntry);
                // The channel number is added as it is, so phy_ch must stay within 1 to 4 for ids
                // to stay within their device's group of four.
                monitor.Id = ((monitor.devId - 1) * 4) + ledOutputChannel.phy_ch;
                gui.displayWall.addMonitor(monitor);
            }

        }

        public void createWallFromSmartData()
        {
         
            // Clears the wall and builds one monitor per output channel, like
            // createWallFromSmartData2. It reads the resolution of the first device in mode 0
            // instead of device 1, wraps the channel number into 1 to 4, and passes each monitor
            // to addMonitor_history as well. Progress and the resolution read go to
            // OutputDebugStringW.
            gui.displayWall.removeMonitorAll();
            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
            MonitorEntry monitorEntry = null;
            int total = nSeldeNexSDK.m_smartOutputChannel.Count;
            UtilityDll.OutputDebugStringW("+++++++++++createWallFromSmartData");
            double screenHeight = 0;
            uint iCurrentModeDev = 1;
            // Same device choice as UpdateMonitorPanel: the first device with mode 0, and device 1
            // when none has it.
            int DeviceNums = SeldeNexModel.GetInst().GetDeviceCount();
            for (uint mgrIndex = 0; mgrIndex < DeviceNums; mgrIndex++)
            {
                uint id = mgrIndex + 1;
                if (SeldeNexSDK.GetInst().GetDeviceMode(id) == 0)
                {
                    iCurrentModeDev = id;
                    break;
                }

            }
            for (int index = 0; index < total; index++)
            {
                SMART_LED_OUTPUTCHANNEL ledOutputChannel = nSeldeNexSDK.m_smartOutputChannel[index];
                {
                    monitorEntry = new MonitorEntry();
                    monitorEntry.manufacturer = manufacturer.Text;
                    monitorEntry.model = model.Text;
                    if (ledOutputChannel.h_size <= 0 || ledOutputChannel.v_size <= 0)
                    {
                        monitorEntry.bezelLeft = monitorEntry.bezelBottom = 0;
                        monitorEntry.bezelTop = monitorEntry.bezelRight = 0;

                    }
                    monitorEntry.bezelLeft = ledOutputChannel.vScreemEdge.bezelLeft;
                    monitorEntry.bezelBottom = ledOutputChannel.vScreemEdge.bezelBottom;
                    monitorEntry.bezelTop = ledOutputChannel.vScreemEdge.bezelTop;
                    monitorEntry.bezelRight = ledOutputChannel.vScreemEdge.bezelRight;
                    monitorEntry.refreshRate = string_to_int_value(refreshRate.Text);
                    monitorEntry.DotPitch = dotPitch.getValue();
                    if (Global.connectStatus)
                    {
                        SMART_RESOLUTIONEX val = new SMART_RESOLUTIONEX();
                        // Every channel in the loop uses this one device's resolution when
                        // connected.
                        nSeldeNexSDK.GetDeviceResolution(iCurrentModeDev, ref val);
                        string dbgInfo = string.Format("+++++++++++createWallFromSmartData:resolution = {0}X{1}", val.act_hsize,val.act_vsize);
                        UtilityDll.OutputDebugStringW(dbgInfo);
                        monitorEntry.resolutionWidth = val.act_hsize;
                        monitorEntry.resolutionHeight = val.act_vsize;
                        double pitch = ledOutputChannel.pix_hsize;
                        monitorEntry.DotPitch = pitch;
                        // Channels of at most 1 pixel take their size from h_size and v_size, as
                        // in createWallFromSmartData2.
                        if(ledOutputChannel.h_size <= 1 || ledOutputChannel.v_size <= 1)
                        {
                            monitorEntry.screenWidth = pitch * ledOutputChannel.h_size;
                            monitorEntry.screenHeight = pitch * ledOutputChannel.v_size;
                        }
                        else
                        {
                            monitorEntry.screenWidth =  pitch * monitorEntry.resolutionWidth;
                            monitorEntry.screenHeight = pitch * monitorEntry.resolutionHeight;
                        }
                    }
                    else
                    {
                        monitorEntry.resolutionWidth = (int)ledOutputChannel.h_size;
                        monitorEntry.resolutionHeight = (int)ledOutputChannel.v_size;
                        double pitch = monitorEntry.DotPitch;
                        screenHeight = pitch * monitorEntry.resolutionWidth;
                        monitorEntry.screenWidth = screenHeight;
                        screenHeight = pitch * monitorEntry.resolutionHeight;
                        monitorEntry.screenHeight = screenHeight;
                    }

                }
                uint rotation = 0;
                double x = ledOutputChannel.p_hpos_f - monitorEntry.bezelLeft, y = ledOutputChannel.p_vpos_f - monitorEntry.bezelTop;
                switch (rotation)
                {
                    case 0:
                        x += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                        y += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                        break;

                    case 90:
                        x += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                        y += monitorEntry.screenWidth / 2 + monitorEntry.bezelLeft;
                        break;

                    case 180:
                        x += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                        y += monitorEntry.screenHeight / 2 + monitorEntry.bezelBottom;
                        break;

                    case 270:
                        x += monitorEntry.screenHeight / 2 + monitorEntry.bezelTop;
                        y += monitorEntry.screenWidth / 2 + monitorEntry.bezelRight;
                        break;
                }
                Vec2 position = new Vec2(0, 0)
                {
                    x = x,
                    y = y
                };
                Monitor monitor = new Monitor(position, (int)ledOutputChannel.rotation, ledOutputChannel.mirror == 1 ? true : false, monitorEntry.DotPitch, ledOutputChannel.displayMode);
                monitor.devId = ledOutputChannel.devId;
                monitor.setMonitorEntry(monitorEntry);
                // Example: devId 1 with phy_ch 6 gives 0 + ((6 - 1) % 4 + 1) = 2.
                monitor.Id = ((monitor.devId - 1) * 4) + ((ledOutputChannel.phy_ch - 1) % 4 + 1);

                gui.displayWall.addMonitor(monitor);
                gui.displayWall.addMonitor_history(monitor);
            }
        }

        public void AllMonitorConfigValidateUserMonitorEntry()
        {

            // Gives one entry read from the form to every monitor on the wall and redraws. With an
            // empty manufacturer or model, nothing happens, not even a redraw.
            MonitorEntry monitorEntry = createMonitorEntryFromTable();

            if (monitorEntry != null)
            {


                for (int i = gui.displayWall.monitors.Count, index1 = 0; index1 < i; index1++)
                {
                    Monitor monitor = gui.displayWall.monitors[index1];
                    monitor.setMonitorEntry(monitorEntry);
                    
                }
                gui.redrawCanvas();
            }
        }

        public void monitorConfigValidateUserMonitorEntry(uint DevId)
        {

            // Like AllMonitorConfigValidateUserMonitorEntry, but only monitors whose devId equals
            // the argument get the entry. One redraw follows the loop.
            MonitorEntry monitorEntry = createMonitorEntryFromTable();

            if (monitorEntry != null)
            {
                
                
                for (int index = gui.displayWall.monitors.Count, monitorIndex = 0; monitorIndex < index; monitorIndex++)
                {
                    Monitor monitor = gui.displayWall.monitors[monitorIndex];
                    if (monitor.devId == DevId)
                    {
                        monitor.setMonitorEntry(monitorEntry);
                    }
                }
                gui.redrawCanvas();
            }
           
        }

        public void monitorConfigValidateUserMonitorEntry(Monitor monitor)
        {
            // The monitor argument is used without a null check, so callers must pass a monitor.
            MonitorEntry nMonitorEntry = createMonitorEntryFromTable();
            if (nMonitorEntry != null)
            {
                monitor.setMonitorEntry(nMonitorEntry);
                gui.redrawCanvas();
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// With false, every Image in the grid shows the unselected picture and all selection flags
        /// are cleared; with true nothing happens. Every call in this control passes false.
        /// </summary>
        private void update_background_image_(bool enable)
        {
            if (enable == false)
            {
                // 初始化
                foreach (UIElement imageCtrl in monitorSelectGrid.Children)
                {
                    Image img = imageCtrl as Image;
                    if (img != null)
                    {
                        Uri url2 = m_urlUnSelectedGrid;
                        img.Source = new BitmapImage(
                                    url2);
                    }
                }
                {
                    int i, j;
                    for (i = 0; i < const_row_count; i++)
                    {
                        for (j = 0; j < const_column_count; j++)
                        {
                            b_monitorSelectGrid[i, j] = false;
                        }
                    }
                }

            }
        }
        private void monitorSelectGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key on the grid builds monitors from the current picks, as the add button does,
            // but without centring the camera or redrawing.
            createWallFromGrid();
        }

        private void image_backgroundmn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            int row = 0;
            int col = 0;
            
            // The cell comes from the click point relative to the grid, each cell being half the
            // grid's Width and Height properties. Example: a Width of 200 and a click at x 150
            // give 150 / 100 = column 1. A Width or Height under 2 makes the divisor 0.
            Point pt = e.GetPosition(monitorSelectGrid);
            col = (int)(pt.X) / ((int)monitorSelectGrid.Width / 2);
            row = (int)(pt.Y) / ((int)monitorSelectGrid.Height/ 2);

            // The sender has to be an Image, and clicks that land outside cells 0 and 1 are
            // ignored.
            if ((img != null) && (0 <= row) && (row < 2) && (0 <= col) && (col < 2))
            {
                // A click on a picked cell unpicks it. When no pick remains, all images and flags
                // are reset and the add button is disabled.
                if (b_monitorSelectGrid[row, col] == true)
                {
                    {
                        b_monitorSelectGrid[row, col] = false;
                        int select_state = 0;
                        for (int i = 0; i < const_row_count; i++)
                        {
                            for (int j = 0; j < const_column_count; j++)
                            {
                                if (b_monitorSelectGrid[i, j] == true)
                                {
                                    select_state = select_state + 1;
                                }
                            }
                        }
                        if (select_state == 0)
                        {
                            update_background_image_(false);
                            addMonitorsButton.IsEnabled = false;
                        }

                        img.Source = new BitmapImage(
                              m_urlUnSelectedGrid);

                    }

                }
                else
                {
                    {
                        // Picking a cell enables both the clear and the add buttons.
                        b_monitorSelectGrid[row, col] = true;
                        clearGridButton.IsEnabled = true;
                        addMonitorsButton.IsEnabled = true;
                        // The tag stores the cell as row * 2 + col, 0 to 3, so UpdateSelectGrid
                        // can find this image later. Example: row 1, column 0 gives 2.
                        img.Tag = row * 2 + col;
                        img.Source = new BitmapImage(
                            m_urlSelectedGrid);
                    }

                }
            }
        }

        //清空布局
        private void clearGridButton_Click(object sender, RoutedEventArgs e)
        {
            // Resets the grid picks and the rotation angle, removes every monitor and input window
            // from the wall, clears the input selection and redraws. An exception is only printed,
            // so the steps after it are skipped.
            try
            {
                //清空布局
              
                monitorConfigEnableAddClearButtons(false);
                int i, j;
                for (i = 0; i < const_row_count; i++)
                {
                    for (j = 0; j < const_column_count; j++)
                    {
                        b_monitorSelectGrid[i, j] = false;
                    }
                }
                update_background_image_(false);
                m_selectedList.Clear();
                addMonitorsButton.IsEnabled = false;
                
                gui.WallView_.checkPreSend_deleteAllWindows();
                gui.WallView_.removeMonitorAll();
                gui.displayWall.removeAllInputWindow();
                gui.selectInput(null);
                gui.InputPanel.maintainAspectRatioCheckbox.IsEnabled = true;
                // LoopThread starts from angle 0 the next time it runs.
                m_currentAngle = 0;
               
                    gui.redrawCanvas();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #region Menu handlers

        public void monitorConfigEnableAddClearButtons(bool enable)
        {
            // Only true changes anything; with false the clear button keeps its state.
            if (enable == true)
            {
                clearGridButton.IsEnabled = true;
            }
        }

        //添加并生成显示视窗
        private void addMonitorsButton_Click(object sender, RoutedEventArgs e)
        {
            // The wall is built first, so centring the camera and moving devices see the new
            // monitors.
            createWallFromGrid();
            gui.WallView_.centreCamera();
            gui.WallView_.moveDevicesToCenter();
            
            gui.redrawCanvas();
        }

        private void dropdownMonitorRotation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The angle that createWallFromGrid gives new monitors.
            ComboBoxItem item = (sender as ComboBox).SelectedItem as ComboBoxItem;
            int angle = 0;
            // Item content that does not parse as a whole number leaves the global angle
            // unchanged. The cast throws if the sender is not a ComboBox.
            if (item != null && int.TryParse(item.Content.ToString(), out angle))
            {
                Global.dropdownMonitorRotation = angle;
            }
        }

        #region 设置液晶屏属性相关函数

        private void populateResolution()
        {
            // Binds the combo to the resolution list and selects the saved index, then enables the
            // dropdowns. Setting SelectedIndex to a different value raises
            // combox_resolutionList_SelectionChanged. With no list, nothing changes.
            ResolutionFile resolutionFileMrg = ResolutionFile.GetInst();
            ObservableCollection<ResolutionFile.PIXEL_INFO> reslist = resolutionFileMrg.GetResolutionList();
            if (reslist != null)
            {
                combox_resolutionList.ItemsSource = reslist;
                combox_resolutionList.DisplayMemberPath = "Name";
                combox_resolutionList.SelectedValuePath = "Id";
                combox_resolutionList.SelectedIndex = Global.dropdownResolutionId;
                combox_resolutionList.IsEnabled = true;
                user_define_resolution.IsChecked = true;
                dropdownManufacturer.IsEnabled = true;
                dropdownModel.IsEnabled = true;
 
            }


        }
        private void populateManufacturer(string manufacturer)
        {
            // Populate Manufacturer dropdown from database
            MonitorDatabase db = MonitorDatabase.getInstance();
            // Selects the manufacturer whose name matches the argument; with no match the first
            // entry, index 0, is chosen. ItemsSource is set before SelectedIndex because the index
            // refers to the new list.
            ObservableCollection<Facturer> list = db.getManufacturerList();
            if (list != null)
            {
                int index = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].manufacturer == manufacturer)
                    {
                        index = i;
                        break;

                    }

                }
                dropdownManufacturer.ItemsSource = list;
                dropdownManufacturer.DisplayMemberPath = "manufacturer";
                dropdownManufacturer.SelectedValuePath = "ID";
                dropdownManufacturer.SelectedIndex =index;


            }
        }

        private void populateModels(String manufacturer,String modelName)
        {
            // Populate model dropdown
            int index = 0;
            // A null manufacturer leaves the model dropdown untouched. Otherwise the model
            // matching modelName is selected, falling back to index 0, and setting SelectedIndex
            // can raise dropdownModel_SelectionChanged.
            if (manufacturer != null)
            {
                MonitorDatabase db = MonitorDatabase.getInstance();
                ObservableCollection<cls_monitors> list = db.getManufacturerModelsList(manufacturer);
            
                for(int i = 0;i<list.Count;i++)
                {
                    if (list[i].model == modelName)
                    {
                        index = i;
                        break;

                    }
                    
                }

                dropdownModel.DisplayMemberPath = "model";
                dropdownModel.SelectedValuePath = "ID";
                dropdownModel.ItemsSource = list;
                dropdownModel.SelectedIndex =index;
          
            }
        }

        private double string_to_double_value(string strValuemm)
        {
            // Empty text gives 0. Otherwise every "mm" is removed and the rest trimmed before
            // parsing with UtilityDll.MyDoubleParse. Example: " 3.5 mm" becomes "3.5". Null text
            // throws on Length.
            double dResult = 0;

            //去除mm ，提供一个字符串修改功能
            if (strValuemm.Length > 0)
            {
                string getResult;
                //去除mm
                if(strValuemm.Contains("mm"))
                {
                    getResult = strValuemm.Replace("mm", "");
                    getResult = getResult.Trim();
                }
                else
                {
                    getResult = strValuemm.Trim();
                }
                dResult = UtilityDll.MyDoubleParse(getResult);
            }
            return dResult;
        }

        private  int string_to_int_value(string strValuemm)
        {
            // Strips "mm" like string_to_double_value but parses with int.Parse, which throws on
            // decimals or other units. Example: "60" gives 60, while "59.94" throws. Empty text
            // gives 0.
            int iResult = 0;

            //去除mm ，提供一个字符串修改功能
            if (strValuemm.Length > 0)
            {
                string getResult;
                //去除mm
                if (strValuemm.Contains("mm"))
                {
                    getResult = strValuemm.Replace("mm", "");
                    getResult = getResult.Trim();
                }
                else
                {
                    getResult = strValuemm.Trim();
                }
                iResult = int.Parse(getResult);
            }
            return iResult;
        }

        public void updateMonitorProperties(MonitorEntry entry,bool bScreenSelected = false)
        {
            // Copies every entry field into the form. Pitch and bezels go through setValue on
            // their controls, and the rest is written as text.
            if (entry != null)
            {

                // populate monitor properties from entry
                manufacturer.Text = entry.manufacturer;
                model.Text = entry.model;
                resolutionWidth.Text = entry.resolutionWidth.ToString();
                resolutionHeight.Text = entry.resolutionHeight.ToString();
                refreshRate.Text = entry.refreshRate.ToString();
                double pitch = entry.DotPitch;
                dotPitch.setValue(pitch);
                bezelTop.setValue(entry.bezelTop);
                bezelBottom.setValue(entry.bezelBottom);
                bezelLeft.setValue(entry.bezelLeft);
                bezelRight.setValue(entry.bezelRight);

            }
            else
            {
                entry = createMonitorEntryFromTable();
               
            }
        }

        private MonitorEntry createMonitorEntryFromTable()
        {
            // Reads the whole form into a new entry. The empty-name check comes last, so bad
            // resolution or refresh text throws from int.Parse before any null is returned.
            MonitorEntry monitorEntry = new MonitorEntry();


            monitorEntry.manufacturer = manufacturer.Text;
            monitorEntry.model = model.Text;
            monitorEntry.resolutionWidth = string_to_int_value(resolutionWidth.Text);
            monitorEntry.resolutionHeight = string_to_int_value(resolutionHeight.Text);
            monitorEntry.refreshRate = string_to_int_value(refreshRate.Text);

            double pitch = 0.0;
            {
                pitch = dotPitch.getValue();
                // A pitch at or below 0.0009 is replaced by 0.2. Example: a pitch of 0 with 1920 x
                // 1080 pixels gives a screen of 384 x 216.
                if (pitch <= 0.0009)
                {
                    pitch = 0.2;
                }
                monitorEntry.DotPitch = pitch;
                double dWidth = pitch * monitorEntry.resolutionWidth;
                monitorEntry.DotPitch = pitch;
                monitorEntry.screenWidth = dWidth;
                 dWidth =  pitch * monitorEntry.resolutionHeight;
                monitorEntry.screenHeight = dWidth;
             
               
            }

            monitorEntry.bezelLeft = bezelLeft.getValue();
            monitorEntry.bezelBottom = bezelBottom.getValue();
            monitorEntry.bezelTop = bezelTop.getValue();
            monitorEntry.bezelRight = bezelRight.getValue();
            // A null return tells callers to do nothing. Only an exactly empty manufacturer or
            // model counts; whitespace passes.
            if (monitorEntry.manufacturer == "" || monitorEntry.model == "")
            {
                return null;
            }
            return monitorEntry;
        }

        #endregion

        #region 下拉列表相关处理函数

        private void dropdownManufacturer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the chosen name, then reloads the models while trying to keep the saved model
            // name; with no match the first model is selected.
            Facturer facturer = (sender as ComboBox)?.SelectedItem as Facturer;
            if (facturer != null)
            {
                Global.dropdownManufacturer_name = facturer.manufacturer;
                populateModels(facturer.manufacturer, Global.dropdownModel_name);
            }
        }

        private void dropdownModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox AA = sender as ComboBox;
            if (AA != null)
            {
                cls_monitors model  = AA.SelectedItem as cls_monitors;
            


                if (model  != null)
                {
                    // The chosen names are persisted through SaveGlobalSetting before the database
                    // lookup, so they are saved even when no entry is found.
                    MonitorDatabase db = MonitorDatabase.getInstance();
                    ///保存数据库型名
                    Global.dropdownModel_name = model .model;
                    gui.opt_monitor_entry.model = model.model;
                    SaveGlobalSetting();
                    // The lookup uses the stored manufacturer name, which
                    // dropdownManufacturer_SelectionChanged keeps.
                    MonitorEntry monitorFind = db.lookupMonitorEntry(Global.dropdownManufacturer_name, Global.dropdownModel_name);
                    // When an entry exists, the form shows it, and then the wall monitors get new
                    // entries from the form in place. This happens in either connection state,
                    // followed by a redraw.
                    if (monitorFind != null)
                    {
                        gui.opt_monitor_entry.model = "";
                        updateMonitorProperties(monitorFind, false);
                        if (Global.connectStatus)
                        {
                            if (gui.Monitor_ != null)
                            {
                                gui.Monitor_.UpdateMonitorPanel();
                                gui.Monitor_.createWallFromTableData_demo();
                            }

                        }
                        else
                        {
                            if (gui.Monitor_ != null)
                            {
                                gui.Monitor_.UpdateMonitorPanel();
                                gui.Monitor_.createWallFromTableData_demo();
                            }
                        }

                        gui.redrawCanvas();

                    }
                }

            }

        }
        private void UserControl_Initialized(object sender, EventArgs e)
        {
           
            // The order matters: resolutions, then manufacturers, then models for the saved
            // manufacturer. An exception is only printed, leaving the later lists unfilled.
            try
            {
                
                populateResolution();
                populateManufacturer(Global.dropdownManufacturer_name);
                populateModels(Global.dropdownManufacturer_name,Global.dropdownModel_name);
             
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void bezelTop_KeyDown(object sender, KeyEventArgs e)
        {
            // Marks every key as handled, so handlers further along the route that do not ask for
            // handled events skip it. The other bezel and pitch handlers below do the same.
            e.Handled = true;
        }

        private void bezelBottom_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void bezelLeft_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void bezelRight_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private static bool GetPropertyValue(KeyEventArgs e, out double d_value)
        {
            // Trims 'm' characters only at the ends of the text, then whitespace. Example: "12.5
            // mm" becomes "12.5 " and then "12.5". The event source must be a TextBox, and text
            // that is empty after trimming returns false with 0.
            d_value = 0.0;
            TextBox textBox = e.Source as TextBox;
            string currentValue = textBox.Text;
            if (currentValue.Length > 0)
            {

                string dataValue = currentValue.Trim(new char[] { 'm' });
                dataValue = dataValue.Trim();
                if (dataValue.Length > 0)
                {
                    d_value = UtilityDll.MyDoubleParse(dataValue);
                    string DebugInfo = string.Format("d_value={0}", d_value);
                    UtilityDll.OutputDebugStringW(DebugInfo);
                    return true;
                }
            }
            return false;
        }

        private void dotPitch_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void screenHeight_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Enter key acts: a parsed value is written to
            // gui.opt_monitor_entry.screenHeight, and other keys pass through untouched.
            if (e.Key == Key.Return)
            {
                double dvalue = 0.0;
                if (GetPropertyValue(e, out dvalue))
                {
                    gui.opt_monitor_entry.screenHeight = dvalue;
                }
            }
        }



        private void user_define_resolution_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                // Checked enables the combo, and unchecked disables it; both save the names. An
                // indeterminate box, where IsChecked is null, matches neither branch, so nothing
                // happens.
                bool bChecked = checkBox.IsChecked.GetValueOrDefault();
                if (bChecked == true)
                {

                    combox_resolutionList.IsEnabled = true;
                     
                    SaveGlobalSetting();
                }
                else if(checkBox.IsChecked == false)
                {
                    combox_resolutionList.IsEnabled = false;
                  
                    SaveGlobalSetting();

                }
            }

        }
        private void SaveGlobalSetting()
        {

            //写入配置文件 
            string fileName = Global.App_path + "\\Data\\global.ini";

            string inData = "";
            inData = Global.dropdownManufacturer_name;
            UtilityDll.WriteStringData("manufacturer_model", "Manufacturer", inData, fileName);
            inData = Global.dropdownModel_name;
            UtilityDll.WriteStringData("manufacturer_model", "Models", inData, fileName);
            MonitorDatabase db = MonitorDatabase.getInstance();
            db.SaveSelectedMonitorModel(Global.dropdownManufacturer_name, Global.dropdownModel_name);

        }
        private void adv_timing_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is loaded with device 1's resolution as read by SeldeNex_ReadResolution.
            AdvTimingDlg timeTest = new AdvTimingDlg();
            SMART_RESOLUTIONEX resolution = new SMART_RESOLUTIONEX();
            uint devId = 1;
            SeldeNexSDK nRef =  SeldeNexSDK.GetInst();
            nRef.SeldeNex_ReadResolution(devId, ref resolution);
            timeTest.loadRes(resolution);
            bool? bResult = timeTest.ShowDialog();
            if (bResult.GetValueOrDefault() == true)
            {
                ResolutionFile.PIXEL_INFO timeInfo = new ResolutionFile.PIXEL_INFO();
                timeTest.getPixel(ref timeInfo);
            }


        }

        //Reset combobox combox_resolutionList 
        //widget and  monitor 宽高 
        private void combox_resolutionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled keeps it from bubbling to outer selection handlers.
            e.Handled = true;
            ComboBox nCombox = sender as ComboBox;
            if (nCombox != null)
            {
                int resolutionId_ = nCombox.SelectedIndex;
                // The manufacturer and model lists are rebuilt from the saved names before
                // anything else, and their selection handlers can run from here.
                Global.dropdownResolutionId = resolutionId_;
                /////更改分辨率是应为按照之前当前型号计算的时间初始化当前参数，避免在初始化中更改分辨率导致操作顺序混乱
                populateManufacturer(Global.dropdownManufacturer_name);

                populateModels(Global.dropdownManufacturer_name, Global.dropdownModel_name);
                // While a layout file is loading, only the index is stored and the lists
                // refreshed.
                if (Global.bLoadFileLayoutMode == false)
                {
                    ResolutionFile.PIXEL_INFO nPixelInfo = new ResolutionFile.PIXEL_INFO();
                    ResolutionFile resolutionMgr = ResolutionFile.GetInst();
                    if (resolutionMgr.GetResolutionById(resolutionId_, ref nPixelInfo))
                    {
                        SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
                        bool result = false;
                        // The resolution is sent to all devices only when Global.bInit_ChangeResOK
                        // is already true. Every successful path below sets it true, so later
                        // changes are sent.
                        if (Global.bInit_ChangeResOK == true)
                        {
                            DevicesKeepAliveTool.GetInst().EnableHeartbeat(false);
                            combox_resolutionList.IsEnabled = true;
                            apply_to_ctrl.IsEnabled = true;
                            result = nSeldeNexSDK.SeldeNex_AllDevicesSetSSETRealDataAsync(nPixelInfo);
                        }
                        try
                        {
                            SeldeNexModel smartModel = SeldeNexModel.GetInst();
                            // When connected, the boxes come from device 1, the wall monitors are
                            // resized in place, and the layout is saved only when the send
                            // succeeded. When not connected, device modes and the input tree are
                            // refreshed before the same resize, and an opened window is created.
                            if (Global.connectStatus)
                            {
                                gui.Monitor_.UpdateMonitorPanel2();

                                if (Global.bInit_ChangeResOK == true)
                                {
                                    //单接口
                                    gui.Monitor_.combox_resolutionList.IsEnabled = true;
                                    gui.Monitor_.apply_to_ctrl.IsEnabled = true;
                                }


                                gui.Monitor_.createWallFromSmartData_demo();
                                gui.WallView_.centreCamera();
                                gui.redrawCanvas();
                                // result stays false whenever the send was skipped, so a skipped
                                // send never saves the layout.
                                if (result && Global.bInit_ChangeResOK == true)
                                {
                                    gui.gui_.SaveOutputLedsLayoutPreOperations();
                                }
                                Global.bInit_ChangeResOK = true;
                                ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_RESOLUTION_OK);
                            }
                            else
                            {
                                smartModel.updateAllDevMode();
                                gui.gui_.InputSourcePanel.updateInputChannelTree();
                                gui.Monitor_.UpdateMonitorPanel();
                                gui.Monitor_.createWallFromSmartData_demo();
                                gui.gui_.InputSourcePanel.createNewOpenWindowFromSmartDevice();
                                gui.WallView_.centreCamera();
                                gui.redrawCanvas();
                                Global.bInit_ChangeResOK = true;
                                ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_RESOLUTION_OK);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                }

            }

        }
       
    
        #endregion

        private void addToDatabaseButton_Click(object sender, RoutedEventArgs e)
        {
            // The user confirms with the label text from switch_language. On OK, the form's entry
            // is saved and the wall follows it: rebuilt from the channels when connected, updated
            // in place otherwise. A redraw follows even when the entry is null.
            TipDlg dlg = new TipDlg();
            String Value1 = m_labelFacturer_Model_save;
            dlg.SetInfor(Value1);
           
            bool? bResult = dlg.ShowDialog();
            if (bResult.GetValueOrDefault() == true)
            {
                MonitorEntry monitorEntry = createMonitorEntryFromTable();
                if (monitorEntry != null)
                {
                    MonitorDatabase db = MonitorDatabase.getInstance();
                    db.addToDatabase(monitorEntry);
                    if (Global.connectStatus)
                    {
                        gui.Monitor_.createWallFromTableData();
                    }
                    else
                    {
                        gui.Monitor_.createWallFromTableData_demo();
                    }
                }
                gui.redrawCanvas();
            }

           
        }
        /// <summary>
        /// 设置输出参数
        /// </summary>
        private void apply_to_ctrl_Click(object sender, RoutedEventArgs e)
        {

            //旋转状态停止
            gui.applying = true;
            //success tips
            string succTips = "";

            // Nothing is sent unless the form's pitch is at least 0.0009 and a resolution is
            // chosen. gui.applying is still cleared at the end.
            double bottom_pitch = dotPitch.getValue();
            if (bottom_pitch >= 0.0009 && combox_resolutionList.SelectedItem != null)
            {

                // The value returned here, when switching the heartbeat off, decides whether this
                // handler switches it back on after either outcome below.
                bool sucHeartBeat = DevicesKeepAliveTool.GetInst().EnableHeartbeat(false);
                ResolutionFile.PIXEL_INFO nPixelInfo = new ResolutionFile.PIXEL_INFO();
                //获取当前选择的分辨率
                ResolutionFile.PIXEL_INFO currentPixelInfo = combox_resolutionList.SelectedItem as ResolutionFile.PIXEL_INFO;
                // The chosen item's Id is looked up again to fill a separate PIXEL_INFO. The same
                // lookup in the connected branch decides whether the resolution is sent.
                ResolutionFile.GetInst().GetResolutionById(currentPixelInfo.Id, ref nPixelInfo);
                if(Global.connectStatus)
                {
                    ///先设置分辨率
                    DevicesKeepAliveTool.GetInst().EnableHeartbeat(false);
                    if (ResolutionFile.GetInst().GetResolutionById(currentPixelInfo.Id, ref nPixelInfo))
                    {
                        // The resolution goes to the devices only while connected. The monitor
                        // resize below runs in both states.
                        SeldeNexSDK.GetInst().SeldeNex_AllDevicesSetSSETRealDataAsyncBaseMainDevice(nPixelInfo);
                    }
                }

             
       
                //进行屏幕自动调整
                AdjustLedOutputParamByCurResolution(currentPixelInfo);
                gui.redrawCanvas();
                // synLedOutputParam sends every monitor's channel. Its result only selects the
                // message text and, on success, saves the names.
                if (synLedOutputParam())
                {
                    succTips = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_OUTPUT_PARAM_OK);

                    SaveGlobalSetting();
                    if (sucHeartBeat)
                    {
                        DevicesKeepAliveTool.GetInst().EnableHeartbeat(true);
                    }
                }
                else
                {
                    if (sucHeartBeat)
                    {
                        DevicesKeepAliveTool.GetInst().EnableHeartbeat(true);
                    }
                    succTips = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_OUTPUT_PARAM_Failed);
                }

                // The result dialog is modal, so the handler waits here before clearing
                // gui.applying.
                TipDlg succDialog = new TipDlg();
                succDialog.SetInfor(succTips);
                succDialog.Activate();
                succDialog.Focus();
                
                succDialog.ShowDialog();
                
            }
            gui.applying = false;
        }

        bool sysLedOutputResolution()
        {
            // Finds the list entry matching the box width and height, then sends it to all
            // devices. With no matching entry it returns false without sending, and int.Parse
            // throws on bad box text.
            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();
            bool isSuccess = false;
            ResolutionFile.PIXEL_INFO nPixelInfo = new ResolutionFile.PIXEL_INFO();
            ResolutionFile resolutionMrg = ResolutionFile.GetInst();
            int nheight = int.Parse(resolutionHeight.Text);
            int nDEWidth = int.Parse(resolutionWidth.Text);
            if (resolutionMrg.GetResolutionById(nDEWidth, nheight, ref nPixelInfo))
            {
                isSuccess = nSeldeNexSDK.SeldeNex_SetAllDevicesResolution(nPixelInfo);
                return isSuccess;
            }
            return isSuccess;
        }
        /// <summary>
        /// 异步处理
        /// </summary>
        public void AsynSaveLayout()
        {
            // Delegate BeginInvoke runs AsynSaveLayoutMethod on a thread pool thread and then
            // calls AsynSaveLayoutCallback there with "calback" as state.
            AsySaveSceneDelegate dgSaveScene = new AsySaveSceneDelegate(AsynSaveLayoutMethod);
            dgSaveScene.BeginInvoke(this, new AsyncCallback(AsynSaveLayoutCallback), "calback");
        }
        //设置输出参数
        //异步保存布局数据
        public static string AsynSaveLayoutMethod(object data)
        {
            // Runs on a thread pool thread. It waits 500 ms and then sends the output channels
            // through synLedOutputParam, whose last step reaches the controls through the
            // dispatcher.
            MonitorsPanel monPanl = data as MonitorsPanel;
            Thread.Sleep(500);
            if (monPanl != null)
            {
                monPanl.synLedOutputParam();
            }
            return data.ToString();
        }

        public static void AsynSaveLayoutCallback(IAsyncResult data)
        {
            // Prints the state object given to BeginInvoke.
            Console.WriteLine(data.AsyncState);
        }

        public void AdjustLedOutputParamByCurResolution(ResolutionFile.PIXEL_INFO curPixel)
        {
            // Monitors whose entry already has the chosen size are left alone. The others get the
            // new pixel size and a screen size from their own pitch. Example: pitch 2 with 1280 x
            // 720 gives 2560 x 1440.
            for (int i = 0; i < gui.displayWall.monitors.Count; i++)
            {
                Monitor monitor = gui.displayWall.monitors[i];
                MonitorEntry entry = monitor.getMonitorEntry();
                if ((curPixel.DE_HEIGHT != entry.resolutionHeight) || (curPixel.DE_LENGTH != entry.resolutionWidth))
                {
                    entry.resolutionHeight = curPixel.DE_HEIGHT;
                    entry.resolutionWidth = curPixel.DE_LENGTH;
                    entry.screenWidth = curPixel.DE_LENGTH * entry.DotPitch;
                    entry.screenHeight = curPixel.DE_HEIGHT * entry.DotPitch;
                    monitor.setMonitorEntry(entry);
                }
            }


        }
        /// <summary>
        /// 设置输出参数
        /// </summary>
        ///return true : success
        ///return false: fail
        public  bool synLedOutputParam()
        {
            // Builds one output channel per wall monitor and sends it to the device derived from
            // the monitor's id. It returns false at the first failed send. Then every output id up
            // to four per device that no monitor uses gets a zero-size copy of the last visible
            // monitor's channel. Last, it reopens the largest window and re-enables controls and
            // the heartbeat on the UI thread.
            SeldeNexModel smartModel = SeldeNexModel.GetInst();
            ObservableCollection<RENTAREN_DEVICE_IP> devLists = SeldeNexModel.m_devIpLists;
            int deviceCount = devLists.Count;

            SeldeNexSDK nSeldeNexSDK = SeldeNexSDK.GetInst();

            uint uDevId = 0;
            uint uPhyCh = 0;
            double pitch = 0.0;
            int tempCount = 0;
            Dictionary<uint, uint> teamByValuemaps = new Dictionary<uint, uint>();
            Dictionary<uint, uint> teamByUnValuemaps = new Dictionary<uint, uint>();
            SMART_LED_OUTPUTCHANNEL validLedOutputChannel = new SMART_LED_OUTPUTCHANNEL();
            for (tempCount = 0; tempCount < gui.displayWall.monitors.Count; tempCount++)
            {
                Monitor monitor = gui.displayWall.monitors[tempCount];
                // Example: id 7 gives device (6 / 4) + 1 = 2 and output (6 % 4) + 1 = 3. Device
                // and output come from the id here, not from the monitor's devId field.
                uDevId = ((monitor.Id - 1) / 4) + 1;    //第几设备卡出
                uPhyCh = ((monitor.Id - 1) % 4) + 1;    //第几个输出口
                //smart display surface's bounds
                Rectangle bounds = monitor.getZeroScreenBounds();

                // The top-left corner of the monitor's zero-rotation bounds becomes the channel
                // position. It is passed through control_decimal_value with 2 before being sent.
                Vec2 pos = bounds.min; 
                Vec2 tpos;
                tpos = new Vec2();
                tpos.x = pos.x;
                tpos.y = pos.y;
                SMART_LED_OUTPUTCHANNEL ledOutputChannel = new SMART_LED_OUTPUTCHANNEL();


                // Horizontal and vertical pixel size both take the monitor's single dot pitch.
                ledOutputChannel.valid = true;//set this device output is enabled
                ledOutputChannel.screenId = 0;
                ledOutputChannel.phy_ch = uPhyCh;
                pitch = monitor.dotPitch;
                ledOutputChannel.pix_hsize = pitch;
                ledOutputChannel.pix_vsize = ledOutputChannel.pix_hsize;
                //屏幕左上角点
                double utilityDouble = 0.0;
                utilityDouble = utility.control_decimal_value(tpos.x,2);
                ledOutputChannel.p_hpos_f = utilityDouble;

                utilityDouble = utility.control_decimal_value(tpos.y, 2);
                ledOutputChannel.p_vpos_f = utilityDouble;

                ledOutputChannel.h_start = ledOutputChannel.v_start = 0;
                ledOutputChannel.mirror = (uint)(monitor.mirrorMode == true ? 1 : 0);
                ledOutputChannel.devId = uDevId;
                ledOutputChannel.rotation = (uint)monitor.rotation;
                ledOutputChannel.vScreemEdge.bezelLeft = monitor.bezelLeft;
                ledOutputChannel.vScreemEdge.bezelRight = monitor.bezelRight;
                ledOutputChannel.vScreemEdge.bezelTop = monitor.bezelTop;
                ledOutputChannel.vScreemEdge.bezelBottom = monitor.bezelBottom;
                // Only visible monitors get h_size and v_size from their resolution. The template
                // copy is taken before that, so it carries no size of its own. Invisible ones are
                // sent without sizes set here.
                if (monitor.IsVisual())
                {
                    validLedOutputChannel = ledOutputChannel.Copy();
                    teamByValuemaps[monitor.Id] = monitor.Id;
                    ledOutputChannel.h_size = (uint)monitor.resolutionWidth;
                    ledOutputChannel.v_size = (uint)monitor.resolutionHeight;
                }
                else
                {
                    teamByUnValuemaps[monitor.Id] = monitor.Id;
                }

                string infor = string.Format("异步发送:{0},{1}", uDevId, uPhyCh);
                UtilityDll.OutputDebugStringW(infor);
                // Monitors whose derived device number exceeds the count of known device IPs are
                // not sent, yet their ids still count as used in the loop below.
                if (uDevId <= deviceCount)
                {
                    //设置输出参数
                    bool result = nSeldeNexSDK.SeldeNex_SetLedOutputChannel(uDevId, ledOutputChannel);
                    if (!result)
                    {
                        return false;
                    }
                    // After a successful send the channel is recorded in the SDK's list, and the
                    // bezel frame is sent for the same device and output.
                    nSeldeNexSDK.AddLedOutput(ledOutputChannel);
                    nSeldeNexSDK.SeldeNex_SetLedScrFrame(uDevId, uPhyCh, ledOutputChannel.vScreemEdge);
                }


            }
            uint deviceID = 0;
            uint outputPhyCh = 0;
            uint outputDevId = 0;

            // The upper bound comes from SeldeNexModel.GetDeviceCount times 4, a different source
            // from the IP list count checked above.
            for (uint i = (uint)(SeldeNexModel.GetInst().GetDeviceCount() * 4), index = 1; index <= i; index++)
            {
                bool bNoExit = true;
                deviceID = ((index - 1) / 4) + 1;    //第几设备卡出
                outputPhyCh = ((index - 1) % 4) + 1;    //第几个输出口

                foreach (var valueitem in teamByValuemaps)
                {
                    if (valueitem.Key == index)
                    {
                        bNoExit = false;
                        break;
                    }
                }
                foreach (var valueitem in teamByUnValuemaps)
                {
                    if (valueitem.Key == index)
                    {
                        bNoExit = false;
                        break;
                    }
                }

                // Unused outputs get the position, pitch and bezels of the last visible monitor in
                // wall order, with zero size. With no visible monitor, the template is a new,
                // unset channel.
                if (bNoExit == true)
                {
                    SMART_LED_OUTPUTCHANNEL nSmartLedOutputChannel = new SMART_LED_OUTPUTCHANNEL();
                    nSmartLedOutputChannel = validLedOutputChannel.Copy();
                    nSmartLedOutputChannel.devId = deviceID;
                    nSmartLedOutputChannel.phy_ch = outputPhyCh;
                    nSmartLedOutputChannel.h_size = 0;
                    nSmartLedOutputChannel.v_size = 0;
                    //开始发送到主控
                    outputDevId = nSmartLedOutputChannel.devId;
                    nSeldeNexSDK.SeldeNex_SetLedOutputChannel(outputDevId, nSmartLedOutputChannel);
                    nSeldeNexSDK.SeldeNex_SetLedScrFrame(outputDevId, outputPhyCh, nSmartLedOutputChannel.vScreemEdge);

                }
            }
            //再进行一次打开窗口,避免覆盖
            gui.InputPanel.OpenMaxWindow_bk();
            // Dispatcher.Invoke makes this part run on the UI thread, so it works from the apply
            // button and from AsynSaveLayoutMethod's pool thread.
            gui.Monitor_.Dispatcher.Invoke(new Action(() =>
            {
                #region Dispatcher.Invoke
                gui.Monitor_.combox_resolutionList.IsEnabled = true;
                gui.Monitor_.apply_to_ctrl.IsEnabled = true;
                DevicesKeepAliveTool.GetInst().EnableHeartbeat(true);
                #endregion
            }
           ));

            return true;
        }

        private void AddNewToDatabaseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The form must hold a manufacturer and model name to continue. The dialog opens
                // with the selected manufacturer, and on OK the typed names replace the form's
                // before saving, become the global selection and are selected in the reloaded
                // lists. Exceptions are shown in a message box.
                MonitorEntry monitorEntry = createMonitorEntryFromTable();
                if (monitorEntry != null)
                {
                    NewBuildMenuFacturer dlg = new NewBuildMenuFacturer();
                    if(dlg != null)
                    {
                        Facturer nItemFacturer = dropdownManufacturer.SelectedItem as Facturer;
                        dlg.SetCurrentFacturer(nItemFacturer != null ? nItemFacturer.manufacturer : "");
                    }
                    
                    bool? bResult = dlg.ShowDialog();
                    if (bResult == true)
                    {
                        string facturer = "";
                        string model = "";
                        dlg.GetFacturerAndModel(ref facturer, ref model);
                        monitorEntry.manufacturer = facturer;
                        monitorEntry.model = model;

                        Global.dropdownManufacturer_name = facturer;
                        Global.dropdownModel_name = model;
                        MonitorDatabase db = MonitorDatabase.getInstance();
                        db.addToDatabase(monitorEntry);
                        populateManufacturer(facturer);
                        populateModels(facturer, model);

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }
        //自动调用应用所有显示器
        private void ApplyToAllDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //应用所有显示器
                MonitorEntry monitorEntry = createMonitorEntryFromTable();
                // The entry is saved to the database first.
                // AllMonitorConfigValidateUserMonitorEntry then reads the form again and gives
                // that second entry to every monitor.
                if (monitorEntry != null)
                {
                    MonitorDatabase db = MonitorDatabase.getInstance();
                    db.addToDatabase(monitorEntry);
                    //modify || append
                    AllMonitorConfigValidateUserMonitorEntry();
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        //应用到单设备卡
        private void ApplyToSingleDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {//应用到单设备卡

                MonitorEntry monitorEntry = createMonitorEntryFromTable();
                // For each selected monitor, every monitor of the same device gets the form entry.
                // Two selected monitors on one device apply it twice, with a redraw each time.
                if (monitorEntry != null && gui.WallView_.selectedMonitors.Count > 0)
                {
                    for (int i = 0; i < gui.WallView_.selectedMonitors.Count; i++)
                    {
                        uint nDeviceId = gui.WallView_.selectedMonitors[i].devId;
                        monitorConfigValidateUserMonitorEntry(nDeviceId);

                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        //应用到单显示器
        private void ApplyToSingleMonitorButton_Click(object sender, RoutedEventArgs e)
        {
            //应用到单显示器
            try
            {

                MonitorEntry monitorEntry = createMonitorEntryFromTable();
                if (monitorEntry != null && gui.WallView_.selectedMonitors.Count > 0)
                {
                    // Each selected monitor gets a fresh entry read from the form, and a redraw
                    // follows each one.
                    for (int i = 0; i < gui.WallView_.selectedMonitors.Count; i++)
                        monitorConfigValidateUserMonitorEntry(gui.WallView_.selectedMonitors[i]);

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                MessageBox.Show(ex.Message);
            }

        }
        public void switch_language(String lang)
        {
            String temp;
            // Labels come from section "output" of Data/Language/<lang>.txt, with "" passed as the
            // default for keys not found. Some keys serve two controls, such as btn_add_output and
            // lable_res.
            string fileName = Global.App_path + "/Data/Language/"+lang+".txt";

            temp = UtilityDll.ReadIniData("output", "sel_res", "", fileName);
            user_define_resolution.Content = temp;
            temp = UtilityDll.ReadIniData("output", "lable_res", "", fileName);
            label_resolution.Header = temp;
            temp = UtilityDll.ReadIniData("output", "lable_add_type", "", fileName);
 
            temp = UtilityDll.ReadIniData("output", "btn_add_output", "", fileName);
            label_add_screen.Header = temp;
            temp = UtilityDll.ReadIniData("output", "btn_monitor_property", "", fileName);
            MonitorProperty.Header = temp;
            temp = UtilityDll.ReadIniData("output", "lable_angle", "", fileName);
            label_angle.Content = temp ;
            temp = UtilityDll.ReadIniData("output", "btn_adv_time", "", fileName);
            adv_timing.Content = temp;
            temp = UtilityDll.ReadIniData("output", "btn_rotate_all_monitors", "", fileName);
            btn_rotateAll.Content = temp;
            temp = UtilityDll.ReadIniData("output", "btn_add_output", "", fileName);
            addMonitorsButton.Content = temp;
            temp = UtilityDll.ReadIniData("output", "btn_reset", "", fileName);
            clearGridButton.Content = temp;
            temp = UtilityDll.ReadIniData("output", "btn_apply", "", fileName);
            apply_to_ctrl.Content = temp;
         

            temp = UtilityDll.ReadIniData("output", "lable_dispatch", "", fileName);
            DisplayArea.Content = temp;
            temp = UtilityDll.ReadIniData("output", "lable_res", "", fileName);
            Resolution.Content = temp;
            temp = UtilityDll.ReadIniData("output", "lable_RefreshRate", "", fileName);
            RefreshRate.Content = temp;
            temp = UtilityDll.ReadIniData("output", "lable_bezel_left", "", fileName);
            BezelLeft.Content = temp;
            temp = UtilityDll.ReadIniData("output", "lable_bezel_right", "", fileName);
            BezelRight.Content = temp;
            temp = UtilityDll.ReadIniData("output", "lable_bezel_top", "", fileName);
            BezelTop.Content = temp;
            temp = UtilityDll.ReadIniData("output", "lable_bezel_bottom", "", fileName);
            BezelBottom.Content = temp;
            temp = UtilityDll.ReadIniData("output", "labelOutputFacturer", "", fileName);
            labelOutputFacturer.Content = temp;
            temp = UtilityDll.ReadIniData("output", "labelOutputModel", "", fileName);
            labelOutputModel.Content = temp;

            temp = UtilityDll.ReadIniData("output", "btn_add_oneItem", "", fileName);
            AddNewToDatabase.Content = temp;
            temp = UtilityDll.ReadIniData("output", "btn_save_frame", "", fileName);
            addToDatabaseButton.Content = temp;
            temp = UtilityDll.ReadIniData("output", "btn_apptoAll", "", fileName);
            ApplyToAllDeviceButton.Content = temp;
            temp = UtilityDll.ReadIniData("output", "btn_apptoSignalChannel", "", fileName);
            ApplyToSingleMonitorButton.Content = temp;
            temp = UtilityDll.ReadIniData("output", "btn_apptoSignalDevice", "", fileName);
            ApplyToSingleDeviceButton.Content = temp;

            String temp1 = UtilityDll.ReadIniData("Edit_Tip", "Tip", "", fileName);
            // Kept for the confirm dialog in addToDatabaseButton_Click.
            m_labelFacturer_Model_save = UtilityDll.ReadIniData("output", "labelFacturer_Model_save", "", fileName);

        }
    
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            // The index is remembered before the dialog because rebinding ItemsSource afterwards
            // resets the selection; the index is then restored on the reloaded list.
            int nindex = combox_resolutionList.SelectedIndex;
            ResolutionDetail nDlg = new ResolutionDetail();
            nDlg.ShowDialog();
            ResolutionFile resolutionMrg = ResolutionFile.GetInst();
            ObservableCollection<ResolutionFile.PIXEL_INFO> reslist = resolutionMrg.GetResolutionList();
            if (reslist != null)
            {
                combox_resolutionList.ItemsSource = reslist;
                combox_resolutionList.SelectedIndex = nindex;
                combox_resolutionList.IsEnabled = true;
                user_define_resolution.IsChecked = true;
            }
        }
        #endregion
        #endregion
        public MonitorEntry getMonitorEntry()
        {
            // Only bezels and dot pitch are read from the form. The other entry fields keep the
            // values a new MonitorEntry has.
            return new MonitorEntry()
            {
                bezelLeft = bezelLeft.getValue(),
                bezelRight = bezelRight.getValue(),
                bezelTop = bezelTop.getValue(),
                bezelBottom = bezelBottom.getValue(),
                DotPitch = dotPitch.getValue(),

            };
        }

        public void setMonitorEntry(MonitorEntry entry)
        {

            // Copies only the bezels into the form; the pitch control is left alone. The entry
            // must not be null.
            bezelLeft.setValue(entry.bezelLeft);
            bezelRight.setValue(entry.bezelRight);
            bezelTop.setValue(entry.bezelTop);
            bezelBottom.setValue(entry.bezelBottom);
        }
        public void setMonitorProp(Monitor monitor)
        {
            // With a monitor, its bezels and pitch are shown. With null, the database entry for
            // the dropdowns' current text is shown instead; when none exists, the form is not
            // changed.
            if (monitor != null)
            {
                bezelLeft.setValue(monitor.bezelLeft);
                bezelRight.setValue(monitor.bezelRight);
                bezelTop.setValue(monitor.bezelTop);
                bezelBottom.setValue(monitor.bezelBottom);
                dotPitch.setValue(monitor.dotPitch);
            }
            else
            {
                string facturer_name = "";
                string model_name = "";
                facturer_name = dropdownManufacturer.Text;
                model_name = dropdownModel.Text;
                MonitorDatabase db = MonitorDatabase.getInstance();
                MonitorEntry monitorFind = new MonitorEntry();
                monitorFind = db.lookupMonitorEntry(facturer_name, model_name);
                if (monitorFind != null)
                {
                    bezelLeft.setValue(monitorFind.bezelLeft);
                    bezelRight.setValue(monitorFind.bezelRight);
                    bezelTop.setValue(monitorFind.bezelTop);
                    bezelBottom.setValue(monitorFind.bezelBottom);
                    dotPitch.setValue(monitorFind.DotPitch);

                }

            }
        }

        //设置可编辑性
        public void setEnableSelectSingleMonitor(bool bEnable)
        {
            if (bEnable == false)
            {

                addToDatabaseButton.IsEnabled = false;

                ApplyToAllDeviceButton.IsEnabled = true;
           
            }
            else
            {
                addToDatabaseButton.IsEnabled = true;

                ApplyToAllDeviceButton.IsEnabled = true;

            }
            addToDatabaseButton.IsEnabled = true;
            ApplyToAllDeviceButton.IsEnabled = true;
        }
        ////选择网格更新

        public void UpdateSelectGrid(UInt32 id)
        {
            try
            {
                // Each entry with this monitor id has its cell unpicked and that cell's tagged
                // image greyed. A second pass then drops every entry whose cell is no longer
                // picked. Tags must hold ints, as image_backgroundmn_MouseLeftButtonDown stores
                // them, and untagged images are skipped.
                for (int i = 0; i < m_selectedList.Count; i++)
                {
                    {
                        if (id == m_selectedList[i].id)
                        {
                            //找到
                            b_monitorSelectGrid[m_selectedList[i].row, m_selectedList[i].col] = false;

                            if (id < 0)
                            {
                                return;
                            }

                            int tag;
                            foreach (UIElement imageCtrl in monitorSelectGrid.Children)
                            {


                                Image img = imageCtrl as Image;
                                if (img != null)
                                {
                                    tag = 0;
                                    //更换灰色背景
                                    if (img.Tag != null)
                                    {
                                        tag = (int)img.Tag;
                                        if (tag == (m_selectedList[i].row * 2 + m_selectedList[i].col))
                                        {
                                            string imagePath = @"\Images\Inactive.jpg";
                                            String url = Global.App_path + imagePath;
                                            Uri url2 = new Uri(
                                                url,
                                                UriKind.Absolute);
                                            img.Source = new BitmapImage(
                                            url2);
                                        }

                                    }
                                }
                            }



                        }
                    }


                }

                // Walking backwards keeps the remaining indexes valid while RemoveAt shifts later
                // entries down.
                for (int i = m_selectedList.Count - 1; i >= 0; i--)
                {
                    if (b_monitorSelectGrid[m_selectedList[i].row, m_selectedList[i].col] != true)
                    {
                        m_selectedList.RemoveAt(i);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

            }
        }

        /// <summary>
        /// Resets flags, images and the remembered cells without touching the monitors on the wall.
        /// </summary>
        public void UpdateAllGrid()
        {
            {
                //reset all grids
                for (int i = 0; i < const_row_count; i++)
                {
                    for (int j = 0; j < const_column_count; j++)
                    {
                        b_monitorSelectGrid[i, j] = false;
                    }
                }
                update_background_image_(false);
                m_selectedList.Clear();
            }
        }


    
        //旋转
        private void btn_rotateAll_Click(object sender, RoutedEventArgs e)
        {
              String tip;
            // Empty text and text with anything but digits each show their own message and return
            // before any monitor turns.
            string strRotationCTRL = rotateAllAngle.Text;
            if (strRotationCTRL == "")
            {
                tip = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Angle_Empty);
   
                TipDlg dialog = new TipDlg();
                dialog.SetInfor(tip);

                dialog.Activate();
                dialog.Focus();
                dialog.ShowDialog();

                return;
            }
            //实际旋转
            if (!isNumeric(strRotationCTRL))
            {
                tip = ErrorCode.GetCodeStringById(Global.languageId, ErrorCode.ErrorStatusCode.ErrorCode_SET_Angle_Error);
         
                TipDlg dialog = new TipDlg();
                dialog.SetInfor(tip);

                dialog.Activate();
                dialog.Focus();
                dialog.ShowDialog();
                return;
            }
            // isNumeric allows digits only, so negative and decimal text was already rejected
            // above. A digit string beyond int range reads as 0, as values above 360 do.
            int iRotation;
            int.TryParse(strRotationCTRL, out iRotation);
            // Exactly 360 is kept as it is, while 361 becomes 0.
            if (iRotation > 360)
            {
                iRotation = 0;
            }
            gui.WallView_.rotateAllMonitors(iRotation);
            gui.redrawCanvas();
        }
        public bool isNumeric(string str)
        {
            // Accepts only the ASCII digits 0 to 9, so signs, spaces and decimal points fail. An
            // empty string returns true, which is why btn_rotateAll_Click rejects empty text
            // first. Null throws on Length.
            char[] temp = new char[str.Length];

            temp = str.ToCharArray();

            for (int i = 0; i < temp.Length; i++)
            {
                if ((temp[i] < '0') || (temp[i] > '9'))
                {

                    return false;
                }

            }
            return true;
        }
        private void btn_start_Click(object sender, RoutedEventArgs e)
        {
            // The stop flag is cleared before the alive check, so pressing start while a stopping
            // thread has not yet seen the flag keeps that thread running.
            m_stopRotate = false;
            // A thread still running goes on; a second one would turn the monitors twice as fast.
            if (m_thread != null && m_thread.IsAlive)
            {
                return;
            }
            // A background thread, so closing the program ends the rotation too.
            m_thread = new Thread(new ParameterizedThreadStart(LoopThread)) { IsBackground = true };
            m_thread.Start(this);

        }

        private void btn_stop_Click(object sender, RoutedEventArgs e)
        {
            // The worker sees the flag at its next step, after at most one redraw and 50 ms of
            // sleep.
            m_stopRotate = true;
        }

        private static void LoopThread(object data)
        {
            // Each step checks the stop flag, folds 360 to 0, turns all monitors on the UI thread
            // and sleeps. The angles run 0, 1, ..., 359, 0 again, so the loop ends only through
            // m_stopRotate, unless m_currentAngle is set above 360 elsewhere.
            MonitorsPanel task = data as MonitorsPanel;
            Action rotateAction = null;
            while (task.m_currentAngle <= 360)
            {
             
                {
  
                    if (task.m_stopRotate == true)
                    {
                        // Clearing m_thread lets the next btn_start_Click create a new thread.
                        task.m_thread = null;
                        return;
                    }
                    if (task.m_currentAngle == 360)
                    {
                        task.m_currentAngle = 0;
                    }

                   var dispatcher = gui.gui_.Dispatcher;
                   // The action is created once and reads task.m_currentAngle when it runs. Invoke
                   // waits for it, so it sees the angle of the current step.
                   if (rotateAction == null)
                   {
                       rotateAction = () =>
                       {
                           gui.WallView_.rotateAllMonitors(task.m_currentAngle);
                           gui.redrawCanvas();
                           Console.WriteLine("...............");
                       };
                   }
                   dispatcher.Invoke(rotateAction);

                    // At 50 ms per degree, a full turn takes about 18 seconds plus the time the
                    // redraws take.
                    Thread.Sleep(50);
                  
                }

                task.m_currentAngle = task.m_currentAngle + 1;
            }
        }
    
    }
}
