/*
 * A WPF user control that edits a display wall on a canvas, showing monitors, input windows, a
 * grid, measurements and video fills clipped to monitor outlines. The view is set by a camera made
 * of a scale and a translate. Mouse down stores the world-space press point and hands it to
 * clickMonitor or clickInput, depending on gui.state. Mouse move then uses that state to drag the
 * last selected monitor with snapping, move or resize the selected input, or pan the camera. In
 * window mode, mouse up builds a SMART_WINCONTEXT from the selected input and sends its placement
 * to devices through checkPreSend2. clientToWorldCoordinates and draw read the same camera fields,
 * so hit tests line up with what is shown; other methods close windows on devices, lay out device
 * blocks and edit the selected monitors.
 */
using ClipWindowAnimationSpace;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using XSpliteS.Model;
using XSpliteS.ModelDatas;
using System.Windows.Controls.Primitives;

namespace XSpliteS.GUII
{
    /// <summary>
    /// WallView.xaml 的交互逻辑
    /// </summary>
    public partial class WallView : UserControl
    {
        /// <summary>
        /// The device block last hit by clickDisplay; clickDisplay first resets it to null through
        /// selectDeviceDisplay, so a press on no block leaves it null.
        /// </summary>
        public VisualElement selectedDisplay = null;

        /// <summary>
        /// Gap between monitors in world units. getMonitorSnapOffset expands the moving monitor's
        /// bounds by half of it and only gathers highlight monitors when it is above zero. init
        /// resets it to 0.
        /// </summary>
        private int gapSize = 0;
        /// <summary>
        /// What the last press in window mode hit on the selected input: Inside, an edge or corner,
        /// or Outside. clickInput sets it, onMouseMove uses it to choose between move, resize and
        /// pan, and onMouseUp puts it back to Outside.
        /// </summary>
        private HitResult inputHitResult = HitResult.Outside;

        /// <summary>
        /// Monitors selected in monitor configuration, in the order they were added. onMouseMove
        /// drags only the last entry, and draw highlights each entry and draws its anchor point.
        /// </summary>
        public List<Monitor> selectedMonitors = new List<Monitor>();
        /// <summary>
        /// World point shown at the canvas centre. draw turns it into a translate, and
        /// setCameraPosition clamps each axis to ±250000.
        /// </summary>
        private Vec2 cameraPosition = new Vec2(0, 0);
        /// <summary>
        /// Zoom from world units to screen units. setScale keeps it within 0.005..10, and the snap,
        /// resize and measurement distances are divided by it to turn screen sizes into world
        /// sizes.
        /// </summary>
        private double scaleFactor = 0.25;
        /// <summary>
        /// onMouseDown first stores the world press point here. clickMonitor, clickDisplay and
        /// clickInput replace it with the press point minus the hit object's position. onMouseMove
        /// subtracts it from the current point, which gives the object's new position without a
        /// jump, or, when nothing was hit, the pointer travel used for panning.
        /// </summary>
        private Vec2 relativeMousePosition = new Vec2(0, 0);
        /// <summary>
        /// Anchor returned by rect.getAnchorPoint for the edge or corner hit in clickInput.
        /// onMouseMove passes it to Input.resize, and onMouseUp zeroes it.
        /// </summary>
        private Vec2 resizeAnchorPoint = new Vec2(0, 0);
        private GridBackground gridBackground = new GridBackground();
        /// <summary>
        /// Guide lists cleared by clearGuideLines. drawGuideLines draws them in red (horizontal)
        /// and blue (vertical), and updateGuideLineList thins a list to one line per end point.
        /// </summary>
        private List<GuideLine> horizontalGuides = new List<GuideLine>();
        private List<GuideLine> verticalGuides = new List<GuideLine>();
        /// <summary>
        /// Monitors gathered for highlighting by getMonitorSnapOffset when the gap is nonzero;
        /// clearGuideLines empties it together with the guides.
        /// </summary>
        private List<Monitor> highlightMonitors = new List<Monitor>();
        /// <summary>
        /// The constructor calls init, which overrides these initialisers, so a new view starts
        /// with measurements and guides off, monitor snapping on and grid snapping off. The toggle
        /// methods flip them afterwards.
        /// </summary>
        private bool showMeasurements = true;
        private bool snapEnabled = true;
        private bool guidesEnabled = true;
        private bool snapToGrid = false;
        private bool dirtyState = false;
        /// <summary>
        /// Device on which clickInput started a new-window drag; -1 means none. onMouseUp and
        /// checkPreSend1 stop early while it is negative.
        /// </summary>
        public int SelectedDevId = -1;
        /// <summary>
        /// Filled by checkPreSend1 with the other devices for which rect.diff against the selected
        /// window's rectangle is true and whose mode LimitedDiffDevice_Mode accepts. checkPreSend2
        /// then removes each device the window crosses now, leaving the devices recorded before but
        /// not crossed any more.
        /// </summary>
        public List<uint> m_cross_History_devIdList = new List<uint>();
        /// <summary>
        /// Rebuilt by checkPreSend2 and cleared by the delete methods. The first entry chooses the
        /// linked-device group that receives the window move.
        /// </summary>
        public List<uint> m_DevIdListOfWindowCrossDevs = new List<uint>();
        /// <summary>
        /// Client-space position of the last mouse press, recorded by onMouseDown before any state
        /// dispatch.
        /// </summary>
        public Point m_lastPt = new Point(0, 0);
        /// <summary>
        /// Media elements looked up by one-based device id in getMediaElementById. initMedia
        /// creates the list empty.
        /// </summary>
        List<MediaElement> m_mediaElementVideoList = null;
        
        /// <summary>
        /// Loads the XAML-defined parts, resets the editing state with init and then creates the
        /// empty media list.
        /// </summary>
        public WallView()
        {
            InitializeComponent();
            init();
            initMedia();
        }

        void initMedia()
        {
            m_mediaElementVideoList = new List<MediaElement>();
        }

        /// <summary>
        /// Puts the camera at the origin with zoom 0.25, empties guides and highlights, and sets
        /// the display and snap flags. Selected monitors, SelectedDevId and the device id lists are
        /// not touched here.
        /// </summary>
        public void init()
        {
            gapSize = 0;
            inputHitResult = HitResult.Outside;
            cameraPosition = new Vec2(0, 0);
            scaleFactor = 0.25;
            relativeMousePosition = new Vec2(0, 0);
            resizeAnchorPoint = new Vec2(0, 0);
            gridBackground = new GridBackground();
            horizontalGuides.Clear();
            verticalGuides.Clear();
            highlightMonitors.Clear();
            showMeasurements = false;
            snapEnabled = true;
            guidesEnabled = false;
            snapToGrid = false;
        }

        /// <summary>
        /// Maps a one-based device id to list index devId - 1. With three elements, devId 3 returns
        /// index 2 and devId 4 returns null; null also comes back when the list was never created.
        /// </summary>
        MediaElement getMediaElementById(int devId)
        {
            if(m_mediaElementVideoList != null)
            {
                int idx = devId - 1;
                if(devId <= m_mediaElementVideoList.Count)
                {
                    return m_mediaElementVideoList[idx];
                }
            }

            return null;
        }

        #region external events

        public void onDeactivate()
        {
        }

        public void onActivate()
        {
        }
        #endregion


        #region input event handling
        /// <summary>
        /// Converts the client point to world space and tests it against the bounding rectangle of
        /// all monitors with zero tolerance. true means the point lies on empty canvas outside the
        /// wall.
        /// </summary>
        public bool checkInNullSpace(double clientX, double clientY)
        {
            Rectangle canvas_rect =  gui.displayWall.getPhysicalBounds();
            Vec2 pt = clientToWorldCoordinates(clientX, clientY);
            if(canvas_rect.containsPoint(pt, 0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// true only when an input is selected and the world point lies within its min/max
        /// rectangle; with no selection the answer is false.
        /// </summary>
        public bool checkInWindowSpace(double clientX, double clientY)
        {
            Vec2 pt = clientToWorldCoordinates(clientX, clientY);
            if (gui.selectedInput != null)
            {
                Rectangle inputRect = new Rectangle(gui.selectedInput.getXmin(), gui.selectedInput.getYmin(), gui.selectedInput.getXmax(), gui.selectedInput.getYmax());
                if (inputRect.containsPoint(pt, 0) == true)
                {
                    return true;
                }
            }

            return false;        
        }

        /// <summary>
        /// Hit-tests monitors from last to first, so the one drawn on top wins. With more than one
        /// monitor selected, a right click adds the monitor to the selection; otherwise it replaces
        /// the selection. The monitor's menu then opens with a flag that is true when every
        /// selected monitor has the same rotation.
        /// </summary>
        public void onContextMenu(object sender, MouseButtonEventArgs e)
        {
            double clientX = e.GetPosition((IInputElement)sender).X;
            double clientY = e.GetPosition((IInputElement)sender).Y;
            Vec2 pt = clientToWorldCoordinates(clientX, clientY);

            for (int i = gui.displayWall.monitors.Count - 1; i >= 0; --i)
            {
                Monitor monitor = gui.displayWall.monitors[i];
                if (monitor.containsPoint(pt))
                {
                    if (this.selectedMonitors.Count > 1)
                    {
                        selectMonitor(monitor, true);
                    }
                    else
                    {
                        selectMonitor(monitor, false);
                    }

                    if (this.selectedMonitors.Count == 1)
                    {
                        monitor.Window_MouseRightButtonDown(sender, e, true);
                    }
                    else if (this.selectedMonitors.Count >= 2)
                    {
                        // Compares each selected rotation with the first and stops at the first
                        // mismatch; rotations 0, 0, 90 give false at the third entry.
                        bool bAllRotate = true;
                        int rotate = this.selectedMonitors[0].rotation;
                        for (int mcnt = 1; mcnt < this.selectedMonitors.Count; mcnt++)
                        {
                            if (this.selectedMonitors[mcnt].rotation != rotate)
                            {
                                bAllRotate = false;
                                break;
                            }
                        }
                        monitor.Window_MouseRightButtonDown(sender, e, bAllRotate);
                    }

                    return;
                }
            }
       }


        /// <summary>
        /// Ends any press. It finishes a pending new-window drag, clears the drag offsets, cursor
        /// and guides, and in window mode sends the selected window's geometry to the devices it
        /// crosses.
        /// </summary>
        public void onMouseUp(object sender, MouseButtonEventArgs e)
        {
            double clientX = e.GetPosition((IInputElement)sender).X;
            double clientY = e.GetPosition((IInputElement)sender).Y;
            Vec2 pt = clientToWorldCoordinates(clientX, clientY);

            if (Global.bOpenWinFlag == true)
            {
                // The release ends a drag begun by clickInput: the window goes over the dragged
                // rectangle and, released on it, is sent below.
                Input dragged = gui.selectedInput;
                gui.InputPanel.createInputByDrag(pt.x, pt.y);
                // When createInputByDrag replaced gui.selectedInput, the release counts as Inside.
                // The containment test further down therefore lets the new window through even if
                // the pointer is not within it.
                if (gui.selectedInput != dragged)
                {
                    inputHitResult = HitResult.Inside;
                }
                Global.bOpenWinFlag = false;
            }
            Console.WriteLine("++++++++++++++++++++++ onMouseUp --- 3");

            // Offsets and anchor are zeroed so that a stray move event after release does not move
            // or resize anything from the old press.
            relativeMousePosition.x = 0;
            relativeMousePosition.y = 0;
            resizeAnchorPoint.x = 0;
            resizeAnchorPoint.y = 0;

            // The hit result is copied before being reset. Each press then starts from Outside,
            // while the send test below still sees how this drag began.
            HitResult result = inputHitResult;
            inputHitResult = HitResult.Outside;
            Cursor currentCursor = gui.gui_.Cursor;
            gui.gui_.Cursor = Cursors.Arrow;
            // clearGuideLines redraws only if there were guides or highlights to clear.
            clearGuideLines();

            if (State.OpenWindowPanel == gui.state)
            {
                if (gui.selectedInput != null)
                {
                    Console.WriteLine("++++++++++++++++++++++ onMouseUp --- 4");
                    Rectangle inputRect = new Rectangle(gui.selectedInput.getXmin(), gui.selectedInput.getYmin(), gui.selectedInput.getXmax(), gui.selectedInput.getYmax());
                    uint devId = gui.selectedInput.devId;
                    SeldeNexSDK sdk = SeldeNexSDK.GetInst();

                    // Builds the device window context from the selected input's device, window
                    // and source ids, with win_full 0.
                    SMART_WINCONTEXT win;
                    win = new SMART_WINCONTEXT();

                    uint winId = gui.selectedInput.WinId;
                    int sourceId = gui.selectedInput.InputChannelId;
                    uint dev_id = gui.selectedInput.devId;
                    win.devId = dev_id;
                    win.WinId = winId;
                    win.SourceId = sourceId;
                    win.win_full = 0;
                    // Pixel size fields come from the dot pitch of the monitor whose devId
                    // matches: pitch × 100, truncated, written to both high fields (1.5625 gives
                    // 156). If several monitors share the devId the last one wins; if none
                    // matches, the fields keep their initial values.
                    for (int monitorIndex = 0; monitorIndex < gui.displayWall.monitors.Count; monitorIndex++)
                    {
                        if (gui.displayWall.monitors[monitorIndex].devId == dev_id)
                        {
                            if (gui.displayWall.monitors[monitorIndex].mirrorMode == true)
                            {
                                win.pix_hsize_h = (int)(gui.displayWall.monitors[monitorIndex].dotPitch * 100);
                                win.pix_vsize_h = win.pix_hsize_h;
                                win.pix_vsize_l = 0;
                                win.pix_hsize_l = 0;
                            }
                            else
                            {
                                win.pix_hsize_h = (int)(gui.displayWall.monitors[monitorIndex].dotPitch * 100);
                                win.pix_vsize_h = win.pix_hsize_h;
                                win.pix_vsize_l = 0;
                                win.pix_hsize_l = 0;
                            }
                        }
                    }

                    Vec2 leftTopPt = gui.selectedInput.position;
                    double width = gui.selectedInput.width;
                    double height = gui.selectedInput.height;

                    // Input.position is the window centre, so each start is the centre minus half
                    // the size. Centre (500, 300) with size 400×200 gives hstart 300, hend 700,
                    // vstart 200, vend 400.
                    double win_start_x = leftTopPt.x - width / 2.0;
                    double win_start_y = leftTopPt.y - height / 2.0;

                    win.win_hstart = win_start_x;
                    win.win_hend = win_start_x + width;
                    win.win_vstart = win_start_y;
                    win.win_vend = win_start_y + height;

                    // Sends nothing when the release is outside the window and the press did not
                    // hit it, for example at the end of a pan.
                    if (inputRect.containsPoint(pt, 0) != true && result == HitResult.Outside)
                    {
                        return;
                    }

                    // Also stops when no device has been chosen for a new window, that is while
                    // SelectedDevId is still -1.
                    if (gui.WallView_.SelectedDevId < 0)
                    {
                        return;
                    }

                    Console.WriteLine("++++++++++++++++++++++ onMouseUp --- 5");
                    uint curSelectDevId = Global.selectedDeviceId;
                    int inputChannelId = Global.selectedInputChannelId;

                    // Pushes the window rectangle and rotation data to the crossed device group.
                    // The return that follows leaves Global.bOpenWinFlag as cleared above.
                    checkPreSend2(win);

                    bool bBorderToMonitor = false;
                    if (!bBorderToMonitor)
                    {
                        return;
                    }
                }
            }

            Global.bOpenWinFlag = false;
        }

        /// <summary>
        /// Records the client and world press points, then lets clickMonitor or clickInput refine
        /// relativeMousePosition depending on the state; other states only take focus and redraw.
        /// Keyboard focus moves to this control so key handling follows the click.
        /// </summary>
        public void onMouseDown(object sender, MouseButtonEventArgs e)
        {
            double clientX = e.GetPosition((IInputElement)sender).X;
            double clientY = e.GetPosition((IInputElement)sender).Y;

            m_lastPt.X = clientX;
            m_lastPt.Y = clientY;
            this.relativeMousePosition = clientToWorldCoordinates(clientX, clientY);
            switch (gui.state)
            {
                case State.ConfigMonitors:
                    clickMonitor(sender, e);
                    break;

                case State.OpenWindowPanel:
                    clickInput(sender, e);
                    break;
            }

            this.Focus();
            Keyboard.Focus(this);

            gui.redrawCanvas();
        }

        /// <summary>
        /// Zooms by 10% per wheel notch: new factor = old × (1 + notches / 10), clamped by
        /// setScale. For example 0.25 becomes 0.275 after one notch up and 0.225 after one notch
        /// down. getZoomToPointPos then computes the camera from the pointer, the canvas rectangle
        /// and both factors.
        /// </summary>
        public void onMouseWheel(object sender, MouseWheelEventArgs e)
       {
            double old_scaleFactor = this.scaleFactor;
            double new_scaleFactor = this.scaleFactor;
            double mouse_scroll = getMouseDelta(e);
            new_scaleFactor = new_scaleFactor * (1 + mouse_scroll / 10);
            setScale(new_scaleFactor);
            // Re-reads the factor after clamping, so the camera step uses the zoom actually
            // applied; at the 10 limit the old and new factors are equal.
            new_scaleFactor = this.scaleFactor;

            var parent = VisualTreeHelper.GetParent(this);

            double clientX = 0;
            double clientY = 0;
            double offsetX = 0;
            double offsetY = 0;

            double width = gui.mainCanvas.ActualWidth;
            double height = gui.mainCanvas.ActualHeight;
            // The client rectangle is built as in clientToWorldCoordinates, from the outer canvas
            // offset and the inner canvas size, so zooming and hit-testing agree on where the
            // canvas lies.
            Vector offsetVec = VisualTreeHelper.GetOffset(gui.main_canvas_outer);
            offsetX = offsetVec.X;
            offsetY = offsetVec.Y;
            Rect client_rect = new Rect();
            Size size = new Size();
            size.Width = width;
            size.Height = height;
            client_rect.X = offsetX;
            client_rect.Y = offsetY;
            client_rect.Size = size;
            clientX = e.GetPosition((IInputElement)sender).X;
            clientY = e.GetPosition((IInputElement)sender).Y;

            Vec2 new_camera_pos = utility.getZoomToPointPos(new Vec2(clientX, clientY),
                                                            client_rect,
                                                            old_scaleFactor, new_scaleFactor,
                                                            this.cameraPosition);

            setCameraPosition(new_camera_pos.x, new_camera_pos.y);

            gui.WallView_.draw(gui.mainCanvas, width, height);
        }

        /// <summary>
        /// Acts only while configuring monitors or placing windows. With a press recorded in
        /// gui.mouseDownPosition it drags the last selected monitor, moves or resizes the selected
        /// input, or pans. With no press it only updates the resize cursor over a tied input.
        /// </summary>
        public void onMouseMove(object sender, MouseEventArgs e)
        {
            double clientX = e.GetPosition((IInputElement)sender).X;
            double clientY = e.GetPosition((IInputElement)sender).Y;
            Vec2 pt = clientToWorldCoordinates(clientX, clientY);
            // The current world point minus relativeMousePosition. During a drag this is the
            // object's new position; during a pan it is how far the pointer moved in world units
            // since the press.
            Vec2 totalMouseMove = Vec2.difference(pt, relativeMousePosition);

            if (gui.state == State.ConfigMonitors || State.OpenWindowPanel == gui.state)
            {
                int nNeedRedraw = 1;
                bool bLeftDown = e.LeftButton == MouseButtonState.Pressed;
                uint devIdMouseOnMonitor = gui.displayWall.getDeviceId(pt.x, pt.y);
                int mouse_on_input = 0;

                if (gui.displayWall.inputs.Count > 0)
                {
                    List<Input> inputList = gui.displayWall.inputs;
                    for (int i = 0; i < inputList.Count; ++i)
                    {
                        Input input = inputList[i];
                        uint devId = input.devId;
                    }
                }

                if (gui.mouseDownPosition != null)
                {
                    // With any monitor selected, only a ConfigMonitors drag past
                    // gui.moveToleranceExceeded moves anything. The input and pan branches below
                    // are not reached in that case.
                    if (this.selectedMonitors.Count > 0)
                    {
                        if (gui.moveToleranceExceeded == true && gui.state == State.ConfigMonitors)
                        {
                            Global.LedOutput_dirty = true;
                            Monitor monitor = this.selectedMonitors[this.selectedMonitors.Count - 1];

                            // With horizontalLock only x follows the pointer, with verticalLock
                            // only y, and with both locks the position stays where it is.
                            if (!monitor.horizontalLock && !monitor.verticalLock)
                            {
                                monitor.setPosition(totalMouseMove.x, totalMouseMove.y);
                            }
                            else if (monitor.horizontalLock && !monitor.verticalLock)
                            {
                                monitor.setPosition(totalMouseMove.x, monitor.position.y);
                            }
                            else if (!monitor.horizontalLock && monitor.verticalLock)
                            {
                                monitor.setPosition(monitor.position.x, totalMouseMove.y);
                            }
                            else if (monitor.horizontalLock && monitor.verticalLock)
                            {
                                monitor.setPosition(monitor.position.x, monitor.position.y);
                            }

                            // The snap radius is gui.SnapDistance screen units converted to world
                            // units by dividing by the zoom; a distance of 10 at scale 0.25 allows
                            // 40 world units.
                            Vec2 maxSnapDist = new Vec2(gui.SnapDistance / scaleFactor, gui.SnapDistance / scaleFactor);
                            Vec2 offset = new Vec2(0, 0);

                            // In grid mode, the offset that brings the monitor's alignment anchor
                            // onto the grid becomes the default offset. Its size becomes the snap
                            // radius, so a monitor snap must lie within that distance on each
                            // axis.
                            if (snapToGrid)
                            {
                                Vec2 ptAnchor = monitor.getAnchorPoint(monitor.horizontalAlign, monitor.verticalAlign);
                                offset = gridBackground.getSnapToGridOffset(ptAnchor, scaleFactor, gui.measurementUnits);
                                maxSnapDist = offset.clone().abs();
                            }

                            bool x_valid = false;
                            bool y_valid = false;
                            // Axes with a monitor snap replace the grid or zero offset; the other
                            // axes keep it.
                            var offsetTest = getMonitorSnapOffset(monitor, maxSnapDist, ref x_valid, ref y_valid);

                            if (x_valid)
                            {
                                offset.x = offsetTest.x;
                            }

                            if (y_valid)
                            {
                                offset.y = offsetTest.y;
                            }

                            // Locked axes get a zero offset, so snapping never shifts a monitor
                            // along an axis the pointer could not move it on.
                            if (!monitor.horizontalLock && !monitor.verticalLock)
                            {
                                applyMonitorSnap(monitor, offset);
                            }
                            else if (monitor.horizontalLock && !monitor.verticalLock)
                            {
                                offset.y = 0;
                                applyMonitorSnap(monitor, offset);
                            }
                            else if (!monitor.horizontalLock && monitor.verticalLock)
                            {
                                offset.x = 0;
                                applyMonitorSnap(monitor, offset);
                            }
                            else if (monitor.horizontalLock && monitor.verticalLock)
                            {
                                offset.x = 0;
                                offset.y = 0;
                                applyMonitorSnap(monitor, offset);
                            }

                            gui.monitorDetail_.updateLocalPositionTextBox(monitor);
                            gui.gui_.Cursor = Cursors.SizeAll;
                            gui.redrawCanvas();
                            return;
                        }
                    }
                    else if (inputHitResult == HitResult.Inside)
                    {
                        // Once past the move tolerance, the selected input is placed at the
                        // pointer minus the press offset, and the detail panel shows the new
                        // centre and size.
                        if (gui.moveToleranceExceeded == true && gui.selectedInput != null)
                        {
                            gui.selectedInput.setPosition(totalMouseMove.x, totalMouseMove.y);
                            gui.gui_.Cursor = Cursors.SizeAll;
                            gui.redrawCanvas();
                            gui.gui_.InputSourceDetail_var.updateWinIdDetail(gui.selectedInput.position, gui.selectedInput.width, gui.selectedInput.height);
                        }
                    }
                    else if (inputHitResult == HitResult.Outside)
                    {
                        // In window mode with no input counted under the press, a press over a
                        // device's monitor area does nothing, leaving room for a new-window drag.
                        // Over a device but outside its monitors the view pans, and over no device
                        // it pans unless a new-window drag is pending. Other states always pan.
                        if (State.OpenWindowPanel == gui.state)
                        {
                            bool bWallFlag = false;

                            if (devIdMouseOnMonitor != 0)
                            {
                                bool bInMonitor = gui.displayWall.InMonitorsWallRect(devIdMouseOnMonitor, pt.x, pt.y);
                                if (bInMonitor == true)
                                {
                                    if (mouse_on_input == 0)
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    // The camera moves opposite to the pointer travel, so the
                                    // content follows the mouse; camera (0, 0) and a 100-unit drag
                                    // to the right give camera x -100.
                                    totalMouseMove.x = cameraPosition.x - totalMouseMove.x;
                                    totalMouseMove.y = cameraPosition.y - totalMouseMove.y;
                                    setCameraPosition(totalMouseMove.x, totalMouseMove.y);
                                    return;
                                }
                            }
                            else
                            {
                                if (Global.bOpenWinFlag && mouse_on_input < 1)
                                {
                                    return;
                                }

                                totalMouseMove.x = cameraPosition.x - totalMouseMove.x;
                                totalMouseMove.y = cameraPosition.y - totalMouseMove.y;
                                setCameraPosition(totalMouseMove.x, totalMouseMove.y);
                                return;
                            }

                        }
                        else
                        {
                            totalMouseMove.x = cameraPosition.x - totalMouseMove.x;
                            totalMouseMove.y = cameraPosition.y - totalMouseMove.y;
                            setCameraPosition(totalMouseMove.x, totalMouseMove.y);
                            return;
                        }
                    }
                    else if (inputHitResult != HitResult.Outside)
                    {
                        // Any other hit result is an edge or corner, so the selected input is
                        // resized. The pitch passed to resize is the largest dotPitch among
                        // monitors on the input's linked devices. It falls back to the monitor
                        // panel value when the wall has no monitors, and stays 0 if monitors exist
                        // but none belong to those devices.
                        double pitch = 0.0;
                        List<uint> lineList = new List<uint>();
                        SeldeNexSDK.GetInst().GetLinedDevicesList(gui.selectedInput.devId, ref lineList);
                        for (int i = 0; i < lineList.Count; i++)
                        {
                            for (int index = 0; index < gui.displayWall.monitors.Count; index++)
                            {
                                Monitor m = gui.displayWall.monitors[index];
                                if (m.devId == lineList[i])
                                {
                                    if (m.dotPitch > pitch)
                                    {
                                        pitch = m.dotPitch;
                                    }
                                }
                            }
                        }

                        if (gui.displayWall.monitors.Count == 0)
                        {
                            pitch = gui.Monitor_.dotPitch.getValue();
                        }

                        if (gui.selectedInput != null)
                        {
                            gui.selectedInput.resize(inputHitResult, resizeAnchorPoint, pt, gui.maintainAspectRatio, pitch);
                            gui.redrawCanvas();
                            gui.gui_.setCursorResizeStyle(inputHitResult);
                            gui.gui_.InputSourceDetail_var.updateWinIdDetail(gui.selectedInput.position, gui.selectedInput.width, gui.selectedInput.height);
                        }
                    }
                }
                else if (gui.selectedInput != null && gui.state == State.OpenWindowPanel && gui.selectedInput.tiedToPhysicalLocations)
                {
                    // Hover with no press: the cursor previews the edge or corner a press would
                    // grab. The tolerance is gui.ResizeTolerance screen units turned into world
                    // units.
                    Rectangle rect = gui.selectedInput.getRectangle();

                    double resizeTolerance = gui.ResizeTolerance / scaleFactor;
                    HitResult hit = rect.doHitTest(pt.x, pt.y, resizeTolerance, resizeTolerance);

                    gui.gui_.setCursorResizeStyle(hit);
                }
            }
        }

        /// <summary>
        /// Rebuilds the device block list from SeldeNexModel.m_devIpLists. The entry at index idx
        /// gets Id idx + 1 and sits at (xDeviceOffset + idx × 1250, yDeviceOffset) unless
        /// VisualElementPosManager holds a stored position for that Id. With the defaults, device 1
        /// sits at (1250, -500) and device 2 at (2500, -500).
        /// </summary>
        public void InitDisplayDevice(double xDeviceOffset = 1250, double yDeviceOffset = -500, double height = 500)
        {
            gui.displayWall.seldeNexDevices.Clear();
            int count = SeldeNexModel.m_devIpLists.Count;
            for (int idx = 0; idx < count; ++idx)
            {
                RENTAREN_DEVICE_IP ip = SeldeNexModel.m_devIpLists[idx];

                SeldeNexDevice device = new SeldeNexDevice();
                device.Id = (uint)(1 + idx);
                device.devId = device.Id;
                double xoffset = xDeviceOffset + idx * 1250;
                double yoffset = yDeviceOffset;

                Vec2 pt = new Vec2();
                if (VisualElementPosManager.GetInst().GetPos(device.Id, ref pt))
                {
                    xoffset = pt.x;
                    yoffset = pt.y;
                }

                device.InitPosition(xoffset, yoffset);
                gui.displayWall.seldeNexDevices.Add(device);
            }
        }

        /// <summary>
        /// Adds one quadrilateral to clipWindowAnimation for each monitor whose Id falls in the
        /// block of four for devId, Ids (devId - 1) × 4 + 1 to devId × 4; device 2 covers monitors
        /// 5 to 8. The rotated, frameless corners are shifted so the window's top-left becomes the
        /// origin, which suits a clip on a shape placed at that corner. The method returns 0.
        /// </summary>
        public int GetDevOutputsRect(ClipWindowAnimation clipWindowAnimation, Input vXwindow, uint devId)
        {
            Monitor firstMonitor = null;
            double window_offset_x = 0.0;
            double window_offset_y = 0.0;

            uint endlPhyTV = (devId - 1) * 4 + 1;
            uint endrPhyTV = devId * 4;

            Rectangle window_rect = vXwindow.getRectangle();
            window_offset_x = window_rect.min.x;
            window_offset_y = window_rect.min.y;

            for (int idx = 0; idx < gui.displayWall.monitors.Count; ++idx)
            {
                Monitor m = gui.displayWall.monitors[idx];
                if (m.Id >= endlPhyTV && m.Id <= endrPhyTV)
                {
                    firstMonitor = gui.displayWall.monitors[idx];

                    Point pLT = firstMonitor.get_LT_RotatedPointNoFrame();
                    Point pRT = firstMonitor.get_RT_RotatedPointNoFrame();
                    Point pRB = firstMonitor.get_RB_RotatedPointNoFrame();
                    Point pLB = firstMonitor.get_LB_RotatedPointNoFrame();

                    pLT.X = pLT.X - window_offset_x;
                    pLT.Y = pLT.Y - window_offset_y;

                    pRT.X = pRT.X - window_offset_x;
                    pRT.Y = pRT.Y - window_offset_y;

                    pRB.X = pRB.X - window_offset_x;
                    pRB.Y = pRB.Y - window_offset_y;

                    pLB.X = pLB.X - window_offset_x;
                    pLB.Y = pLB.Y - window_offset_y;

                    clipWindowAnimation.AddPathGeometry(pLT,
                                                        pRT,
                                                        pRB,
                                                        pLB);
                }
            }

            return 0;
        }


        /// <summary>
        /// Rebuilds the whole canvas on each call. It clears the children and sets the camera
        /// transform, then draws the grid, the monitors, the optional measurements, and then anchor
        /// points in monitor mode or input windows in window mode, and finally the video fills.
        /// Every shape is added in world coordinates and mapped to the screen by the canvas
        /// RenderTransform.
        /// </summary>
        public void draw(Canvas context, double width, double height)
        {
            context.Children.Clear();

            this.Background = Brushes.White;
            // The cast requires the canvas's visual parent to be a Grid; any other parent throws
            // here.
            Grid parentGrid = (Grid)VisualTreeHelper.GetParent(context);
            parentGrid.Background = Brushes.White;
            context.Background = Brushes.White;
            

            int i;
            double hw = width / 2;
            double hh = height / 2;
            double offsetX = hw;
            double offsetY = hh;
            ScaleTransform scale = new ScaleTransform();
            TranslateTransform translate = new TranslateTransform();

            scale.CenterX = 0;
            scale.CenterY = 0;
            scale.ScaleX = scaleFactor;
            scale.ScaleY = scaleFactor;
            // The scale is applied first, then the translate puts cameraPosition at the canvas
            // centre. With width 800, camera x 1000 and scale 0.25 the translate is 400 - 250 =
            // 150, so world x 1000 lands at screen x 400.
            translate.X = offsetX - cameraPosition.x * scaleFactor;
            translate.Y = offsetY - cameraPosition.y * scaleFactor;
            TransformGroup transGroup = new TransformGroup();
            transGroup.Children.Add(scale);
            transGroup.Children.Add(translate);

            var transType = context.RenderTransform;
            context.RenderTransform = transGroup;

            gridBackground.drawGrid(context, width, height, cameraPosition, scaleFactor, gui.measurementUnits);

            Monitor monitor = null;
            // A monitor is highlighted only if the same object, compared by reference, is in
            // selectedMonitors.
            for (i = 0; i < gui.displayWall.monitors.Count; i++)
            {
                monitor = gui.displayWall.monitors[i];
                bool bIsSelected = false;
                for (int j = 0; j < selectedMonitors.Count; j++)
                {
                    if (monitor == selectedMonitors[j])
                    {
                        bIsSelected = true;
                    }
                }
                monitor.draw(context, bIsSelected, scaleFactor, 0, monitor.Id);
            }

            if (showMeasurements)
            {
                drawMeasurements(context, scaleFactor, gui.measurementUnits);
            }

            if (gui.state == State.ConfigMonitors)
            {
                if (selectedMonitors != null)
                {
                    // An exception while drawing anchor points is written to the console, and the
                    // rest of the frame is still drawn.
                    try
                    {
                        for (int mcnt = 0; mcnt < selectedMonitors.Count; mcnt++)
                        {
                            Monitor m = selectedMonitors[mcnt];
                            m.drawAnchorPoint(context, scaleFactor, m.horizontalAlign, m.verticalAlign);
                        }
                    }
                    catch (System.Exception e)
                    {
                        System.Console.WriteLine(e.Message);
                    }
                }
            }

            if (gui.state == State.OpenWindowPanel)
            {
                // Inputs are drawn in list order, so later inputs cover earlier ones, matching the
                // last-to-first hit tests in clickInput.
                for (i = 0; i < gui.displayWall.inputs.Count; i++)
                {
                    var win = gui.displayWall.inputs[i];
                    uint devId = win.devId;
                    bool isSelected = gui.selectedInput == gui.displayWall.inputs[i] ? true : false;
                    gui.displayWall.inputs[i].draw(context, isSelected, scaleFactor, devId, win.InputChannelId);
                }
            }

            #region System.Windows.Controls render VideoElement
            uint devId_ = 0;
            Input win_ = null;

            // For each device block in list order that has an input, the clip first gets that
            // device's monitor outlines, then each linked device's outlines in turn. After each
            // linked device a rectangle the size of the window, filled with a VisualBrush of
            // gui.InputPanel.mediaElementSample, is added with the clip built so far. No fill is
            // added when mediaElementSample is null or the device has no linked devices.
            if (gui.displayWall.inputs.Count > 0)
            {
                int smKit_count = gui.displayWall.seldeNexDevices.Count;
                for (int i_display = 1; i_display <= smKit_count; ++i_display)
                {
                    devId_ = gui.displayWall.seldeNexDevices[i_display - 1].devId;
                    win_ = gui.displayWall.GetInputByDevId(devId_);

                    if (win_ != null)
                    {
                        ClipWindowAnimation clipWindowAnimation = new ClipWindowAnimation();
                        Rectangle inputRect = win_.getRectangle();

                        double window_x = inputRect.min.x;
                        double window_y = inputRect.min.y;
                        GetDevOutputsRect(clipWindowAnimation, win_, devId_);

                        List<uint> lineList = new List<uint>();
                        SeldeNexSDK.GetInst().GetLinedDevicesList(devId_, ref lineList);
                        for (int lineIdx = 0; lineIdx < lineList.Count; ++lineIdx)
                        {
                            uint line_devId = lineList[lineIdx];
                            GetDevOutputsRect(clipWindowAnimation, win_, line_devId);
                            System.Windows.Shapes.Rectangle fillRectGrey = new System.Windows.Shapes.Rectangle();

                            PathGeometry pGeometry = clipWindowAnimation.getPathGeometry();
                            if (gui.InputPanel.mediaElementSample != null)
                            {
                                VisualBrush vBrush = new VisualBrush();
                                vBrush.Visual = gui.InputPanel.mediaElementSample;
                                fillRectGrey.Stretch = Stretch.Fill;
                                fillRectGrey.Fill = vBrush;
                                System.Windows.Controls.Canvas.SetLeft(fillRectGrey, inputRect.min.x);
                                System.Windows.Controls.Canvas.SetTop(fillRectGrey, inputRect.min.y);
                                fillRectGrey.Width = inputRect.width();
                                fillRectGrey.Height = inputRect.height();
                                fillRectGrey.Clip = pGeometry;
                                context.Children.Add(fillRectGrey);
                            }
                        }
                    }
                }
            }

            #endregion

        }

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Console.WriteLine("Grid_MouseWheel -{0}", sender, e);
        }

        /// <summary>
        /// Redraws at the canvas's new actual size, so the camera point stays at the middle of the
        /// resized canvas.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = main_canvas.ActualWidth;
            double height = main_canvas.ActualHeight;

            draw(main_canvas, width, height);
        }

        public void update()
        {
            double previousCameraX = cameraPosition.x;
            double previousCameraY = cameraPosition.y;
            double previousScaleFactor = scaleFactor;

            
            if (previousCameraX != cameraPosition.x || previousCameraY != cameraPosition.y)
            {
                setCameraPosition(previousCameraX, previousCameraY);
            }
            

            if (previousScaleFactor != scaleFactor)
            {
                setScale(previousScaleFactor);
            }
        }
        #endregion

        #region input event processing messages

        /// <summary>
        /// Clears the device selection, then tests device blocks from last to first against their
        /// physical bounds. The first hit becomes selectedDisplay and relativeMousePosition becomes
        /// the drag offset from its position.
        /// </summary>
        private void clickDisplay(object sender, MouseButtonEventArgs e)
        {
            double clientX = e.GetPosition((IInputElement)sender).X;
            double clientY = e.GetPosition((IInputElement)sender).Y;
            Vec2 pt = clientToWorldCoordinates(clientX, clientY);


            selectDeviceDisplay(null);
            for (int i = gui.displayWall.seldeNexDevices.Count - 1; i >= 0; --i)
            {
                
                SeldeNexDevice display = gui.displayWall.seldeNexDevices[i];
                bool contains_point = display.getPhysicalBounds().containsPoint(pt, 0);
                if (contains_point)
                {
                    selectedDisplay = display;
                    relativeMousePosition = Vec2.difference(pt, display.position);
                    return;
                }
            }
        }

        /// <summary>
        /// Selects the topmost monitor under the press and stores the drag offset; the
        /// single-monitor panel controls are enabled whenever something is selected. A second pass
        /// checks whether the press landed on any monitor at all.
        /// </summary>
        private void clickMonitor(object sender, MouseButtonEventArgs e)
        {
            double clientX = e.GetPosition((IInputElement)sender).X;
            double clientY = e.GetPosition((IInputElement)sender).Y;
            Vec2 pt = clientToWorldCoordinates(clientX, clientY);

            for (int i = gui.displayWall.monitors.Count - 1; i >= 0; --i)
            {
                Monitor monitor = gui.displayWall.monitors[i];
                if (monitor.containsPoint(pt))
                {
                    bool addMonitorToGroup = false;
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        //鼠标+ctrl做小范围的选中
                        addMonitorToGroup = true;
                    }
                    selectMonitor(monitor, addMonitorToGroup);

                    relativeMousePosition = Vec2.difference(pt, monitor.position);
                    break;
                }
            }

            if (selectedMonitors.Count == 0)
            {
                gui.Monitor_.setEnableSelectSingleMonitor(false);
            }
            else
            {
                gui.Monitor_.setEnableSelectSingleMonitor(true);
            }


            bool bneedRemoveAllSelectMonitors = false;
            for (int i = gui.displayWall.monitors.Count - 1; i >= 0; --i)
            {
                Monitor monitor = gui.displayWall.monitors[i];
                if (monitor.containsPoint(pt))
                {
                    bneedRemoveAllSelectMonitors = true;
                }
            }

            if (!bneedRemoveAllSelectMonitors)
            {
                //用户点了矩阵墙其他地方，取消所有选择
                this.selectedMonitors.Clear();
                gui.Monitor_.setEnableSelectSingleMonitor(false);
            }
        }

        /// <summary>
        /// 预先关闭的窗口
        /// </summary>
        /// <returns></returns>
        public bool checkPreSend1()
        {
            // Runs only with a selected input and a non-negative SelectedDevId, and returns false
            // in every case. It rebuilds the history list from every other listed device for which
            // rect.diff against the input's rectangle is true, when GetDeviceMode finds that
            // device and LimitedDiffDevice_Mode accepts its mode with the window device's mode.
            if (gui.selectedInput != null)
            {
                SeldeNexSDK sdk = SeldeNexSDK.GetInst();
                EnumDeviceMode winDeviceType = EnumDeviceMode.DeviceMode_MainDevice;
                uint devId = gui.selectedInput.devId;
                sdk.GetDeviceMode(devId, ref winDeviceType);
                double win_hstart = gui.selectedInput.getXmin();

                Rectangle inputRect = new Rectangle(gui.selectedInput.getXmin(), gui.selectedInput.getYmin(),
                                                            gui.selectedInput.getXmax(), gui.selectedInput.getYmax());

                if (gui.WallView_.SelectedDevId < 0)
                {
                    return false;
                }

                this.m_cross_History_devIdList.Clear();
                for (int i = 0; i < SeldeNexModel.m_devIpLists.Count; ++i)
                {
                    RENTAREN_DEVICE_IP ip1 = SeldeNexModel.m_devIpLists[i];
                    uint devId1 = ip1.Id;
                    if (devId != devId1)
                    {
                        Rectangle rect1 = gui.displayWall.getPhysicalBoundsById(devId1);
                        bool bDiff = rect1.diff(inputRect);
                        if (bDiff == true)
                        {
                            EnumDeviceMode deviceMode1 = EnumDeviceMode.DeviceMode_MainDevice;
                            bool bHaveDeviceFlag = sdk.GetDeviceMode(devId1, ref deviceMode1);
                            if (bHaveDeviceFlag)
                            {
                                bool bCanSave = SeldeNexModel.LimitedDiffDevice_Mode(winDeviceType, deviceMode1);
                                if (bCanSave == true)
                                {
                                    this.m_cross_History_devIdList.Add(devId1);
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For each device linked to the selected input's device, it sends a move with the window's
        /// end set equal to its start, so the rectangle has zero size. It then blocks the calling
        /// thread for 100 ms and closes the window on that device. gui.selectedInput must not be
        /// null.
        /// </summary>
        public void checkPreSend_del2()
        {
            SMART_WINCONTEXT win;
            win = new SMART_WINCONTEXT();
            uint dev_id = gui.selectedInput.devId;

            uint winId = gui.selectedInput.WinId;
            int sourceId = gui.selectedInput.InputChannelId;

            Rectangle inputRect = gui.selectedInput.getRectangle();

            win.win_hstart = inputRect.min.x;
            win.win_vstart = inputRect.min.y;
            win.win_hend = inputRect.max.x;
            win.win_vend = inputRect.max.y;

            double width = gui.selectedInput.width;
            double height = gui.selectedInput.height;

            this.m_DevIdListOfWindowCrossDevs.Clear();

            SeldeNexSDK sdk = SeldeNexSDK.GetInst();
            EnumDeviceMode winDeviceType = EnumDeviceMode.DeviceMode_MainDevice;
            sdk.GetDeviceMode(dev_id, ref winDeviceType);

            List<uint> lineList = new List<uint>();
            sdk.GetLinedDevicesList(dev_id, ref lineList);
            for (int i = 0; i < lineList.Count; ++i)
            {
                win.devId = lineList[i];
                win.WinId = winId;

                win.win_hend = win.win_hstart;
                win.win_vend = win.win_vstart;

                // One rotation entry for each physical channel, 1 to 4. A monitor's slot is (Id -
                // 1) mod 4, so monitor Id 6 fills slot 1 (channel 2). Slots without a matching
                // monitor keep only their channel number.
                SMART_ROTE_PARAMETERS[] rotate = new SMART_ROTE_PARAMETERS[4];
                rotate[0].phy_ch = 1;
                rotate[1].phy_ch = 2;
                rotate[2].phy_ch = 3;
                rotate[3].phy_ch = 4;

                for (int j = 0; j < gui.displayWall.monitors.Count; ++j)
                {
                    Monitor monitor = gui.displayWall.monitors[j];
                    if (monitor.devId == win.devId)
                    {
                        ushort phy_chId = (ushort)((monitor.Id - 1) % 4);
                        sdk.SeldeNex_GetRotateParameters(win, monitor, ref rotate[phy_chId]);
                    }
                }

                sdk.SeldeNex_MoveWindow(win, rotate);
                System.Threading.Thread.Sleep(100);
                sdk.SeldeNex_CloseWindow(win.devId, win.WinId);
            }
        }

        /// <summary>
        /// The same zero-size move, 100 ms wait and close as checkPreSend_del2, applied to every
        /// input on the wall and to every device linked to its device. The blocking time grows by
        /// 100 ms per linked device per input.
        /// </summary>
        public void checkPreSend_deleteAllWindows()
        {
            for (int inputCount = gui.displayWall.inputs.Count, inputIdx = 0; inputIdx < inputCount; inputIdx++)
            {
                var input = gui.displayWall.inputs[inputIdx];

                SMART_WINCONTEXT win;
                win = new SMART_WINCONTEXT();
                uint dev_id = input.devId;
                uint winId = input.WinId;
                int sourceId = input.InputChannelId;
                Rectangle inputRect = input.getRectangle();

                win.win_hstart = inputRect.min.x;
                win.win_vstart = inputRect.min.y;
                win.win_hend = inputRect.max.x;
                win.win_vend = inputRect.max.y;

                double width = input.width;
                double height = input.height;

                this.m_DevIdListOfWindowCrossDevs.Clear();

                SeldeNexSDK sdk = SeldeNexSDK.GetInst();
                EnumDeviceMode winDeviceType = EnumDeviceMode.DeviceMode_MainDevice;
                sdk.GetDeviceMode(dev_id, ref winDeviceType);

                List<uint> lineList = new List<uint>();
                sdk.GetLinedDevicesList(dev_id, ref lineList);
                for (int i = 0; i < lineList.Count; ++i)
                {
                    win.devId = lineList[i];
                    win.WinId = winId;

                    win.win_hend = win.win_hstart;
                    win.win_vend = win.win_vstart;

                    SMART_ROTE_PARAMETERS[] rotate = new SMART_ROTE_PARAMETERS[4];
                    rotate[0].phy_ch = 1;
                    rotate[1].phy_ch = 2;
                    rotate[2].phy_ch = 3;
                    rotate[3].phy_ch = 4;

                    for (int j = 0; j < gui.displayWall.monitors.Count; ++j)
                    {
                        Monitor monitor = gui.displayWall.monitors[j];
                        if (monitor.devId == win.devId)
                        {
                            ushort phy_chId = (ushort)((monitor.Id - 1) % 4);
                            sdk.SeldeNex_GetRotateParameters(win, monitor, ref rotate[phy_chId]);
                        }
                    }

                    sdk.SeldeNex_MoveWindow(win, rotate);
                    System.Threading.Thread.Sleep(100);
                    sdk.SeldeNex_CloseWindow(win.devId, win.WinId);
                }
            }
        }

        /// <summary>
        /// Builds the crossed-device list. It starts with the window's own device when that device
        /// is in m_devIpLists, then adds every listed device whose bounds give rect.diff true
        /// against the window rectangle and whose mode LimitedDiffDevice_Mode accepts. The move is
        /// then sent only to the linked group of the first entry, one SeldeNex_MoveWindow per
        /// linked device. Nothing is sent when the list stays empty, and the method returns true in
        /// every case.
        /// </summary>
        public bool checkPreSend2(SMART_WINCONTEXT window)
        {
            Console.WriteLine("++++++++++++++++++++++ checkPreSend2 ");
            uint dev_id = window.devId;
            uint endTVId = dev_id;
            uint devId = 1;

            this.m_DevIdListOfWindowCrossDevs.Clear();
            SeldeNexSDK sdk = SeldeNexSDK.GetInst();
            EnumDeviceMode winDeviceType = EnumDeviceMode.DeviceMode_MainDevice;
            sdk.GetDeviceMode(dev_id, ref winDeviceType);

            for (int i = 0; i < SeldeNexModel.m_devIpLists.Count; ++i)
            {
                RENTAREN_DEVICE_IP ip_ = SeldeNexModel.m_devIpLists[i];
                if (ip_.Id == endTVId)
                {
                    this.m_DevIdListOfWindowCrossDevs.Add(endTVId);
                    break;
                }
            }

            for (int i = 0; i < SeldeNexModel.m_devIpLists.Count; ++i)
            {
                RENTAREN_DEVICE_IP ip = SeldeNexModel.m_devIpLists[i];
                devId = ip.Id;

                Rectangle win1 = new Rectangle(window.win_hstart, window.win_vstart, window.win_hend, window.win_vend);
                Rectangle rect = gui.displayWall.getPhysicalBoundsById(devId);
                bool bDiff = rect.diff(win1);
                if (bDiff == true)
                {
                    EnumDeviceMode deviceMode1 = EnumDeviceMode.DeviceMode_MainDevice;
                    sdk.GetDeviceMode(devId, ref deviceMode1);
                    bool bCanSave = SeldeNexModel.LimitedDiffDevice_Mode(winDeviceType, deviceMode1);
                    if (bCanSave == true)
                    {
                        this.m_DevIdListOfWindowCrossDevs.Add(devId);
                    }
                }

            }

            // The break removes at most one matching history entry for each crossed device.
            for (int i = 0; i < this.m_DevIdListOfWindowCrossDevs.Count; ++i)
            {
                uint devId_history = this.m_DevIdListOfWindowCrossDevs[i];
                for (int j = 0; j < this.m_cross_History_devIdList.Count; ++j)
                {
                    if (devId_history == this.m_cross_History_devIdList[j])
                    {
                        this.m_cross_History_devIdList.RemoveAt(j);
                        break;
                    }
                }
            }
            Console.WriteLine("++++++++++++++++++++++ checkPreSend2 --- 1");

            List<uint> lineList = new List<uint>();
            if (this.m_DevIdListOfWindowCrossDevs.Count > 0)
            {
                uint curFirst_devId = this.m_DevIdListOfWindowCrossDevs[0];
                SeldeNexSDK.GetInst().GetLinedDevicesList(curFirst_devId, ref lineList);
                for (int i = 0; i < lineList.Count; ++i)
                {
                    // window.devId is overwritten for each linked device, so the rotation lookup
                    // and the move both target that device.
                    window.devId = lineList[i];

                    SMART_ROTE_PARAMETERS[] rotate = new SMART_ROTE_PARAMETERS[4];
                    rotate[0].phy_ch = 1;
                    rotate[1].phy_ch = 2;
                    rotate[2].phy_ch = 3;
                    rotate[3].phy_ch = 4;

                    for (int j = 0; j < gui.displayWall.monitors.Count; ++j)
                    {
                        Monitor monitor = gui.displayWall.monitors[j];
                        if (monitor.devId == window.devId)
                        {
                            ushort phy_chId = (ushort)((monitor.Id - 1) % 4);
                            sdk.SeldeNex_GetRotateParameters(window, monitor, ref rotate[phy_chId]);
                        }
                    }

                    SeldeNexSDK.GetInst().SeldeNex_MoveWindow(window.devId, window, rotate);
                }
            }

            return true;
        }

        /// <summary>
        /// Selects the last input, searching from the end, whose device's linked-device list
        /// contains devId. With no match the current selection stays.
        /// </summary>
        public void SetInputWinByDevId(uint devId)
        {
            if (gui.displayWall.inputs.Count > 0)
            {
                List<Input> inputList = gui.displayWall.inputs;
                for (int i = inputList.Count - 1; i >= 0; --i)
                {
                    Input input = inputList[i];
                    uint in_devId = input.devId;
                    List<uint> linedDevicesList = new List<uint>();
                    SeldeNexSDK.GetInst().GetLinedDevicesList(in_devId, ref linedDevicesList);
                    for (int j = 0; j < linedDevicesList.Count; j++)
                    {
                        if (linedDevicesList[j] == devId)
                        {
                            gui.selectInput(input);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides what a window-mode press grabs. The tolerance is gui.ResizeTolerance screen
        /// units in world units; 8 at scale 0.25 is 32 world units. A hit on an edge or corner
        /// stores the resize anchor, Inside stores the drag offset, and the hit goes into
        /// inputHitResult.
        /// </summary>
        private void clickInput(object sender, MouseButtonEventArgs e)
        {
            double clientX = e.GetPosition((IInputElement)sender).X;
            double clientY = e.GetPosition((IInputElement)sender).Y;
            Vec2 pt = clientToWorldCoordinates(clientX, clientY);
            uint devIdMouseClick = gui.displayWall.getDeviceId(pt.x, pt.y);
            int mouse_on_input = 0;

            if (gui.displayWall.inputs.Count > 0)
            {
                List<Input> inputList = gui.displayWall.inputs;

                //check mouse up on the selected input first to allow overlapping inputs to be selected
                bool inputDownFlag = false;
                for (int i = inputList.Count - 1; i >= 0; --i)
                {
                    Input input = inputList[i];
                    Rectangle rect = input.getRectangle();

                    if (input == gui.selectedInput)
                    {
                        rect = input.getRectangle();
                        double resizeTolerance = gui.ResizeTolerance / scaleFactor;
                        HitResult hit = rect.doHitTest(pt.x, pt.y, resizeTolerance, resizeTolerance);
                        if (hit != HitResult.Outside)
                        {
                            inputDownFlag = true;
                            // With the arrow cursor, meaning no resize cursor is showing, any hit
                            // counts as Inside and the press moves the window. With a resize
                            // cursor showing, the edge or corner hit is kept and resizing starts.
                            if (Cursors.Arrow == gui.gui_.Cursor)
                            {
                                gui.selectInput(input);
                                hit = HitResult.Inside;
                                this.relativeMousePosition = Vec2.difference(pt, input.position);
                                gui.gui_.InputSourceDetail_var.updateWinIdDetail(gui.selectedInput.position, gui.selectedInput.width, gui.selectedInput.height);
                            }
                            else
                            {
                                this.relativeMousePosition = Vec2.difference(pt, input.position);
                            }

                            if (hit == HitResult.Inside)
                            {
                                this.relativeMousePosition = Vec2.difference(pt, input.position);
                                gui.gui_.InputSourceDetail_var.updateWinIdDetail(gui.selectedInput.position, gui.selectedInput.width, gui.selectedInput.height);
                            }
                            else
                            {
                                this.resizeAnchorPoint = rect.getAnchorPoint(hit);
                            }
                            inputHitResult = hit;
                            break;
                        }
                    }

                }

                if (!inputDownFlag)
                {
                    for (int i = inputList.Count - 1; i >= 0; --i)
                    {
                        Input input = inputList[i];
                        Rectangle rect = input.getRectangle();

                        // Counts inputs on the pressed device among those visited in last-to-first
                        // order, up to and including the one hit. Any count stops a new window
                        // from starting below.
                        if (input.devId == devIdMouseClick)
                        {
                            mouse_on_input++;
                        }

                        rect = input.getRectangle();
                        double resizeTolerance = gui.ResizeTolerance / scaleFactor;
                        HitResult hit = rect.doHitTest(pt.x, pt.y, resizeTolerance, resizeTolerance);
                        if (hit != HitResult.Outside)
                        {
                            if (input != gui.selectedInput)
                            {
                                if (Cursors.Arrow == gui.gui_.Cursor)
                                {
                                    gui.selectInput(input);
                                    hit = HitResult.Inside;
                                    this.relativeMousePosition = Vec2.difference(pt, input.position);
                                    gui.gui_.InputSourceDetail_var.updateWinIdDetail(gui.selectedInput.position, gui.selectedInput.width, gui.selectedInput.height);
                                }
                                else
                                {
                                    this.relativeMousePosition = Vec2.difference(pt, input.position);
                                }
                            }
                            else
                            {
                                this.relativeMousePosition = Vec2.difference(pt, input.position);
                            }

                            if (hit == HitResult.Inside)
                            {
                                this.relativeMousePosition = Vec2.difference(pt, input.position);
                                gui.gui_.InputSourceDetail_var.updateWinIdDetail(gui.selectedInput.position, gui.selectedInput.width, gui.selectedInput.height);
                            }
                            else
                            {
                                this.resizeAnchorPoint = rect.getAnchorPoint(hit);
                            }
                            inputHitResult = hit;
                            break;
                        }
                    }
                }

                // A leftover Inside is cleared when the selected input was not hit in the first
                // pass. The loop below restores it only if the press lies inside the input that is
                // now selected, so a new selection made in the second pass still starts a move.
                if (!inputDownFlag)
                {
                    if (inputHitResult == HitResult.Inside)
                    {
                        inputHitResult = HitResult.Outside;
                    }
                }

                for (int i = inputList.Count - 1; i >= 0; --i)
                {
                    Input input = inputList[i];
                    if (input == gui.selectedInput)
                    {
                        Rectangle rect = input.getRectangle();
                        double resizeTolerance = gui.ResizeTolerance / scaleFactor;
                        HitResult hit = rect.doHitTest(pt.x, pt.y, resizeTolerance, resizeTolerance);
                        if (hit == HitResult.Inside)
                        {
                            inputHitResult = HitResult.Inside;
                            break;
                        }
                    }
                }
            }

            // A new window starts only on the globally selected device, inside its monitor area,
            // where no input of that device was counted and the press is on no window (a press on
            // the selected window moves or resizes it).
            if (devIdMouseClick >= 1)
            {
                if (devIdMouseClick == Global.selectedDeviceId)
                {
                    if (mouse_on_input == 0 && inputHitResult == HitResult.Outside)
                    {
                        int devId1 = (int)devIdMouseClick;

                        if (gui.displayWall.InMonitorsWallRect(devIdMouseClick, pt.x, pt.y))
                        {
                            // The press point is stored as Global.openWinLeftTopCorner together
                            // with SelectedDevId. onMouseUp then calls createInputByDrag with the
                            // release point.
                            Vec2 vec2 = new Vec2(pt.x, pt.y);
                            SelectedDevId = devId1;
                            Global.bOpenWinFlag = true;
                            Global.openWinLeftTopCorner = vec2;
                        }
                    }
                }
            }
        }
        #endregion

        #region methods on edit state data

        public void selectDeviceDisplay(VisualElement vDisplay)
        {
            if (this.selectedDisplay == vDisplay) return;
            this.selectedDisplay = vDisplay;
        }

        /// <summary>
        /// With bCtrl the monitor is added unless it is already present, so the selection holds no
        /// duplicates. A Ctrl-click on a monitor that is already selected leaves the order
        /// unchanged, so the monitor onMouseMove drags stays the same. Without bCtrl the selection
        /// becomes this monitor alone, and the detail panels are refreshed from it either way.
        /// </summary>
        public void selectMonitor(Monitor monitor, bool bCtrl)
        {
            if (bCtrl)
            {
                bool bInMonitor = false;
                int monitorCount = this.selectedMonitors.Count;

                for (int i = 0; i < monitorCount; i++)
                {
                    Monitor m1 = this.selectedMonitors[i];
                    if (m1 == monitor)
                    {
                        bInMonitor = true;
                        break;
                    }
                }

                if (!bInMonitor)
                {
                    this.selectedMonitors.Add(monitor);
                }
            }
            else
            {
                this.selectedMonitors.Clear();
                this.selectedMonitors.Add(monitor);
            }
            
            enableMonitorInfo(monitor);
        }

        /// <summary>
        /// Clears the selection, every monitor on the wall and all SDK output channel records, then
        /// re-enables the aspect-ratio checkbox.
        /// </summary>
        public void removeMonitorAll()
        {
            selectedMonitors.Clear();
            gui.displayWall.removeMonitorAll();
            SeldeNexSDK.GetInst().m_smartOutputChannel.Clear();

            gui.InputPanel.maintainAspectRatioCheckbox.IsEnabled = true;
        }

        /// <summary>
        /// For each selected monitor, appends its Id to idList, which is added to rather than
        /// cleared. It then detaches the monitor from its input and device, removes it from the
        /// wall and deletes the first SDK output channel whose screenId equals that Id. The
        /// selection ends empty.
        /// </summary>
        public void removeMonitor(ref List<uint> idList)
        {
            for (int i = 0; i < selectedMonitors.Count; ++i)
            {
                Monitor monitor = selectedMonitors[i];
                if (monitor != null)
                {                    
                    idList.Add(monitor.Id);
                    monitor.detachFromInput();
                    monitor.detachFromDevice();
                    gui.displayWall.removeMonitor(monitor);
                    SeldeNexSDK sdk = SeldeNexSDK.GetInst();

                    int t = sdk.m_smartOutputChannel.Count;
                    for (int j = 0; j < t; ++j)
                    {
                        if (monitor.Id == sdk.m_smartOutputChannel[j].screenId)
                        {
                            sdk.m_smartOutputChannel.RemoveAt(j);
                            break;
                        }
                    }
                }
            }
            selectedMonitors.Clear();
        }

        /// <summary>
        /// Moves each selected monitor so its alignment anchor lands on the typed coordinate,
        /// shifting the position by target minus anchor. An anchor at x 120 and an entry of 200
        /// move position.x by 80.
        /// </summary>
        public void setMonitorPosition(string x, string y)
        {
            if (selectedMonitors.Count == 0)
            {
                return;
            }


            for (int i = 0; i < selectedMonitors.Count; i++)
            {
                Monitor m = selectedMonitors[i];
                Vec2 anchor_point = m.getAnchorPoint(m.horizontalAlign, m.verticalAlign);

                // Without locks, a non-empty x entry is applied and y is used only when x is
                // empty. With horizontalLock only x applies, with verticalLock only y, and with
                // both locks neither.
                if (!m.horizontalLock && !m.verticalLock)
                {
                    if (x != "")
                    {
                        double xTemp = gui.stringToLength(x);
                        m.position.x += xTemp - anchor_point.x;
                        anchor_point.x = xTemp;
                    }
                    else if (y != "")
                    {
                        double yTemp = gui.stringToLength(y);
                        m.position.y += yTemp - anchor_point.y;
                        anchor_point.y = yTemp;
                    }
                }
                else if (m.horizontalLock && !m.verticalLock)
                {
                    if (x != "")
                    {
                        double xTemp = gui.stringToLength(x);
                        m.position.x += xTemp - anchor_point.x;
                        anchor_point.x = xTemp;
                    }
                }
                else if (!m.horizontalLock && m.verticalLock)
                {
                    if (y != "")
                    {
                        double yTemp = gui.stringToLength(y);
                        m.position.y += yTemp - anchor_point.y;
                        anchor_point.y = yTemp;
                    }
                }

                // After any edit the monitor is untied from its physical location and its position
                // boxes are refreshed.
                m.breakPhysicalTie();
                gui.monitorDetail_.updateLocalPositionTextBox(m);
            }

            gui.redrawCanvas();
        }

        /// <summary>
        /// Sets rather than adds the rotation of every unlocked selected monitor, using (angle +
        /// 360) % 360: -90 gives 270 and 450 gives 90, while -450 gives -90 because of C# remainder
        /// signs. Locked monitors keep their rotation but still get their panel refreshed.
        /// </summary>
        private void setMonitorRotation(int angle)
        {
            if (selectedMonitors.Count == 0)
            {
                return;
            }

            for (int i = 0; i < selectedMonitors.Count; i++)
            {
                Monitor monitor = selectedMonitors[i];
                if (!monitor.angleLock)
                {
                    monitor.rotation = (angle + 360) % 360;
                    monitor.breakPhysicalTie();
                }

                gui.monitorDetail_.updateLocalPositionTextBox(monitor);
            }
        }

        /// <summary>
        /// Passes relativeAngle on unchanged to setMonitorRotation, which assigns it as the
        /// rotation.
        /// </summary>
        public void rotateMonitor(int relativeAngle)
        {
            if (selectedMonitors.Count <= 0)
                return;
            setMonitorRotation(relativeAngle);
        }

        /// <summary>
        /// Assigns the normalised angle to every unlocked monitor on the wall. Unlike
        /// setMonitorRotation, it neither breaks physical ties nor refreshes panels.
        /// </summary>
        public void rotateAllMonitors(int angle)
        {
            for (int i = 0; i < gui.displayWall.monitors.Count; i++)
            {
                Monitor monitor = gui.displayWall.monitors[i];
                if (monitor != null && !monitor.angleLock)
                {
                    monitor.rotation = (angle + 360) % 360;
                }
            }
        }

        /// <summary>
        /// Sets mirrorMode on the selected monitors only. onMouseUp reads it when it fills the
        /// pixel size fields of a window context.
        /// </summary>
        public void mirrorMonitor(bool mirror)
        {
            for (int i = 0; i < selectedMonitors.Count; i++)
            {
                Monitor monitor = selectedMonitors[i];
                monitor.mirrorMode = mirror;
            }
        }
        #endregion

        #region methods on GUI data
        private void setScale(double scale)
        {
            // 12 becomes 10 and 0.001 becomes 0.005; values in range pass through unchanged.
            scaleFactor = Math.Min(Math.Max(scale, 0.005), 10);
        }

        private void setCameraPosition(double x, double y)
        {
            // Each axis is clamped to ±250000 world units, so 300000 becomes 250000.
            const double MAX = 250000;
            cameraPosition.x = Math.Min(Math.Max(x, -MAX), MAX);
            cameraPosition.y = Math.Min(Math.Max(y, -MAX), MAX);
        }

        /// <summary>
        /// Centres the camera on getDisplayBounds and zooms so those bounds fill 75% of the canvas
        /// in the tighter direction, never above 1. Bounds of 4000×1000 on a 1000×600 canvas give
        /// min(0.25, 0.6) × 0.75 = 0.1875. An empty box falls back to 0.25 but the camera still
        /// moves.
        /// </summary>
        public void centreDevicesDisplayPanel()
        {
            Rectangle rect = gui.displayWall.getDisplayBounds();

            Vec2 centre = rect.centre();
            double width = rect.width();
            double height = rect.height();

            setCameraPosition(centre.x, centre.y);
            if (width > 0 && height > 0)
            {
                double scale = 0.75 * Math.Min(gui.mainCanvas.ActualWidth / width, gui.mainCanvas.ActualHeight / height);
                setScale(scale < 1 ? scale : 1);
            }
            else
            {
                setScale(0.25);
            }
        }

        /// <summary>
        /// Like centreDevicesDisplayPanel but based on the monitors' physical bounds. With empty
        /// bounds the camera stays where it is and only the zoom returns to 0.25.
        /// </summary>
        public void centreCamera()
        {
            Rectangle rect = gui.displayWall.getPhysicalBounds();

            Vec2 centre = rect.centre();
            double width = rect.width();
            double height = rect.height();

            if (width > 0 && height > 0)
            {
                setCameraPosition(centre.x, centre.y);
                double scale = 0.75 * Math.Min(gui.mainCanvas.ActualWidth / width, gui.mainCanvas.ActualHeight / height);
                setScale(scale < 1 ? scale : 1);
            }
            else
            {
                setScale(0.25);
            }
        }

        /// <summary>
        /// Lays the device blocks out in a row centred within the current device bounds. Blocks are
        /// spaced 1250 apart, so the row starts at the left edge plus (width - 1250 × count) / 2,
        /// but not below 0, at the bounds' centre y. Bounds from 0 to 5000 with two devices start
        /// at 1250, and stored positions still override.
        /// </summary>
        public void moveDevicesToCenter()
        {
            Rectangle rect = gui.displayWall.getDevicePhysicalBounds();

            Vec2 centre = rect.centre();
            double width = rect.width();
            double height = rect.height();

            int devCount = SeldeNexModel.m_devIpLists.Count;
            double xoffset = centre.x - width / 2;
            double xdev = xoffset + (width - 1250 * devCount) / 2;
            if(xdev < 0)
            {
                xdev = 0;
            }
            double yoffset = centre.y;

            gui.currentView.InitDisplayDevice(xdev, yoffset, height);

        }
        #endregion

        #region coordinate and measurement conversions
        /// <summary>
        /// Maps a pointer position to world units. The client rectangle is the outer canvas's
        /// offset within its parent combined with the inner canvas's size, used with the current
        /// zoom and camera that draw also uses.
        /// </summary>
        private Vec2 clientToWorldCoordinates(double x, double y)
        {
            double width = 0;
            double height = 0;
            double offsetX = 0;
            double offsetY = 0;
            Vector offsetVec = VisualTreeHelper.GetOffset(gui.main_canvas_outer);
            offsetX = offsetVec.X;
            offsetY = offsetVec.Y;

            width = gui.mainCanvas.ActualWidth;
            height = gui.mainCanvas.ActualHeight;
            Rect client_rect = new Rect(offsetX, offsetY, width, height);
            return utility.clientToWorld(new Vec2(x, y), client_rect, scaleFactor, cameraPosition);
        }

        private void drawMeasurements(Canvas context, double scale, Units units)
        {
            Rectangle displaysBounds = gui.displayWall.getPhysicalBounds();

            if (!displaysBounds.isZero())
            {
                Vec2 start = new Vec2(0, 0);
                Vec2 end = new Vec2(0, 0);
                double offset = 16 / scale;

                start.x = displaysBounds.min.x;
                start.y = displaysBounds.max.y + offset;
                end.x = displaysBounds.max.x;
                end.y = displaysBounds.max.y + offset;
                utility.drawDistance(context, start, end, scale, units);

                offset = 32 / scale;

                start.x = displaysBounds.min.x - offset;
                start.y = displaysBounds.max.y;
                end.x = displaysBounds.min.x - offset;
                end.y = displaysBounds.min.y;
                try
                {
                    utility.drawDistance(context, start, end, scale, units);
                }
                catch (Exception exec)
                {
                    System.Console.WriteLine(exec.Message);
                }
            }
        }
        #endregion

        #region drawing methods
        private void drawGuideLines(Canvas context, double scale)
        {
            for (int i = 0; i < horizontalGuides.Count; ++i)
            {
                horizontalGuides[i].draw(context, System.Windows.Media.Color.FromRgb(255, 0, 0), scale);
            }

            for (int i = 0; i < verticalGuides.Count; ++i)
            {
                verticalGuides[i].draw(context, System.Windows.Media.Color.FromRgb(0, 0, 255), scale);
            }
        }

        /// <summary>
        /// Redraws only when something was actually cleared. getMonitorSnapOffset also calls this,
        /// so a monitor drag with highlights can redraw here and again after snapping.
        /// </summary>
        private void clearGuideLines()
        {
            if (horizontalGuides.Count > 0 || verticalGuides.Count > 0 || highlightMonitors.Count > 0)
            {
                horizontalGuides.Clear();
                verticalGuides.Clear();
                highlightMonitors.Clear();
                gui.redrawCanvas();
            }
        }
        #endregion


        #region guidelines
        // corners are indexed left-top, left-bottom, right-top, right-bottom
        // edges are indexed left, right, top, bottom
        private static readonly int[] snapCornerOrder = { 0, 2, 3, 1 };
        /// <summary>
        /// verticalNeighbour pairs each corner with the corner sharing its vertical edge (left-top
        /// with left-bottom, right-top with right-bottom). horizontalNeighbour pairs it with the
        /// corner sharing its horizontal edge. snapCornerOrder tries left-top, right-top,
        /// right-bottom, then left-bottom.
        /// </summary>
        private static readonly int[] verticalNeighbour = { 1, 0, 3, 2 };
        private static readonly int[] horizontalNeighbour = { 2, 3, 0, 1 };
        /// <summary>
        /// edgeCorners lists the two corners ending each edge, and crossingEdges lists the two
        /// edges perpendicular to it. corners[j] is the point where the edge meets crossing[j]: the
        /// left edge meets the top at left-top and the bottom at left-bottom.
        /// </summary>
        private static readonly int[][] edgeCorners = { new int[] { 0, 1 }, new int[] { 2, 3 }, new int[] { 0, 2 }, new int[] { 1, 3 } };
        private static readonly int[][] crossingEdges = { new int[] { 2, 3 }, new int[] { 2, 3 }, new int[] { 0, 1 }, new int[] { 0, 1 } };

        /// <summary>
        /// true when both components are under the per-axis snap distance plus the threshold;
        /// offset (30, 5) with snap (40, 40) and threshold 0.01 passes.
        /// </summary>
        private static bool withinSnap(Vector offset, double snapX, double snapY, double threshold)
        {
            return Math.Abs(offset.X) < snapX + threshold && Math.Abs(offset.Y) < snapY + threshold;
        }

        // both corners lie between the two given corners of the other monitor, along the given length
        private static bool spansCorners(double[,] cornerDistances, int corner, int neighbour, int[] otherCorners, double length, double tolerance)
        {
            // For each listed corner of the other monitor, both moving corners must be closer to
            // it than length, and their two distances must add up to length within tolerance. That
            // puts the point on the segment between them: corners (0,0) and (0,100) with point
            // (0,40) give 40 + 60 = 100.
            for (int i = 0; i < otherCorners.Length; ++i)
            {
                double dist = cornerDistances[corner, otherCorners[i]];
                double neighbourDist = cornerDistances[neighbour, otherCorners[i]];
                if (!(dist < length && neighbourDist < length && Math.Abs(dist + neighbourDist - length) < tolerance))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Searches for a snap target for the moving monitor's framed, rotated corners against
        /// every other monitor that does not have all size fields zero. Corners are tried in
        /// snapCornerOrder against each of the other monitor's four edges. A corner-to-corner snap
        /// ends the whole search, and otherwise the last corner-to-edge snap found is kept. Both
        /// axes are always reported valid or invalid together, and the result is (0,0) when nothing
        /// matched or when snapping and guides are both off.
        /// </summary>
        public Vec2 getMonitorSnapOffset(Monitor monitor, Vec2 maxSnapDist, ref bool x_valid, ref bool y_valid)
        {
            if (!snapEnabled && !guidesEnabled)
            {
                x_valid = false;
                y_valid = false;
                return new Vec2(0,0);
            }

            bool[] edgesAligned = { false, false };
            List<Monitor>[] edgeAlignedMonitors = { new List<Monitor>(), new List<Monitor>() };

            Rectangle monitorPhysicalBounds = monitor.getPhysicalBounds();
            monitorPhysicalBounds.expand(gui.WallView_.gapSize / 2);

            Vec2 monitorSnapOffset = maxSnapDist.clone();
            Vec2 gridSnapOffset = maxSnapDist.clone();

            clearGuideLines();

            double snapToMonitorThreshold = 0.01;

            for (int i = 0; i < gui.displayWall.monitors.Count; ++i)
            {
                Monitor monitor_i = gui.displayWall.monitors[i];

                if (monitor != monitor_i)
                {
                    if (monitor_i.resolutionWidth == 0 &&
                        monitor_i.resolutionHeight == 0 &&
                        monitor_i.screenWidth == 0 &&
                        monitor_i.screenHeight == 0)
                    {

                        continue;
                    }

                    // Snap thresholds come from maxSnapDist per axis. The span tolerance below
                    // uses the x threshold for both directions.
                    double absGridSnapX = Math.Abs(gridSnapOffset.getValue(0));
                    double absGridSnapY = Math.Abs(gridSnapOffset.getValue(1));

                    // deltaW and deltaH are the moving monitor's framed width and height (screen
                    // plus bezels), the lengths spansCorners compares against.
                    double deltaW = monitor.screenWidth + monitor.bezelLeft + monitor.bezelRight;
                    double deltaH = monitor.screenHeight + monitor.bezelTop + monitor.bezelBottom;

                    Point[] otherCorners =
                    {
                        monitor_i.get_LT_RotatedPointWithFrame(),
                        monitor_i.get_LB_RotatedPointWithFrame(),
                        monitor_i.get_RT_RotatedPointWithFrame(),
                        monitor_i.get_RB_RotatedPointWithFrame()
                    };

                    Point[] movingCorners =
                    {
                        monitor.get_LT_RotatedPointWithFrame(),
                        monitor.get_LB_RotatedPointWithFrame(),
                        monitor.get_RT_RotatedPointWithFrame(),
                        monitor.get_RB_RotatedPointWithFrame()
                    };

                    MyLine[] otherEdges =
                    {
                        new MyLine(otherCorners[0], otherCorners[1]),
                        new MyLine(otherCorners[2], otherCorners[3]),
                        new MyLine(otherCorners[0], otherCorners[2]),
                        new MyLine(otherCorners[1], otherCorners[3])
                    };

                    double[,] cornerDistances = new double[4, 4];
                    double[,] edgeDistances = new double[4, 4];
                    Vector[,] cornerOffsets = new Vector[4, 4];
                    Vector[,] edgeOffsets = new Vector[4, 4];
                    // For each moving corner m and each target k, fills the corner distances and
                    // vectors, and the distance and vector from the corner to its cross point on
                    // edge k. The vectors point from the moving corner to the target, so
                    // translating the monitor by one lands that corner on it.
                    for (int m = 0; m < 4; ++m)
                    {
                        for (int k = 0; k < 4; ++k)
                        {
                            cornerDistances[m, k] = MyLine.distance(movingCorners[m], otherCorners[k]);
                            cornerOffsets[m, k] = otherCorners[k] - movingCorners[m];
                            edgeDistances[m, k] = MyLine.distance(otherEdges[k], movingCorners[m]);
                            Point crossPoint = MyLine.getCrossPoint(otherEdges[k], movingCorners[m]);
                            edgeOffsets[m, k] = crossPoint - movingCorners[m];
                        }
                    }

                    double tolerance = absGridSnapX + snapToMonitorThreshold;
                    bool snappedToCorner = false;

                    for (int c = 0; c < snapCornerOrder.Length && !snappedToCorner; ++c)
                    {
                        int corner = snapCornerOrder[c];
                        for (int edge = 0; edge < 4; ++edge)
                        {
                            Vector edgeOffset = edgeOffsets[corner, edge];
                            if (!withinSnap(edgeOffset, absGridSnapX, absGridSnapY, snapToMonitorThreshold))
                            {
                                continue;
                            }

                            int[] crossing = crossingEdges[edge];
                            int[] corners = edgeCorners[edge];
                            int crossingIndex = -1;
                            for (int j = 0; j < crossing.Length; ++j)
                            {
                                if (withinSnap(edgeOffsets[corner, crossing[j]], absGridSnapX, absGridSnapY, snapToMonitorThreshold))
                                {
                                    crossingIndex = j;
                                    break;
                                }
                            }

                            // A corner near an edge and also near a crossing edge is near
                            // corners[crossingIndex]. If that corner-to-corner offset is itself in
                            // range it is taken and the search stops; otherwise this edge is
                            // skipped.
                            if (crossingIndex >= 0)
                            {
                                //snap corner onto corner
                                Vector cornerOffset = cornerOffsets[corner, corners[crossingIndex]];
                                if (withinSnap(cornerOffset, absGridSnapX, absGridSnapY, snapToMonitorThreshold))
                                {
                                    edgesAligned[0] = edgesAligned[1] = true;
                                    monitorSnapOffset.setValue(0, cornerOffset.X);
                                    monitorSnapOffset.setValue(1, cornerOffset.Y);
                                    snappedToCorner = true;
                                    break;
                                }
                                continue;
                            }

                            // edgeSpan adds the corner's distances to the two crossing edges;
                            // otherSpan subtracts the other monitor's framed height for left or
                            // right edges, or its width for top or bottom. A monitor 1000 high
                            // with the corner 300 from its top and 700 from its bottom gives 0, so
                            // the corner snaps onto the edge. The two spansCorners tests accept
                            // the case where the moving edge spans the other monitor's corners
                            // instead.
                            double edgeSpan = edgeDistances[corner, crossing[0]] + edgeDistances[corner, crossing[1]];
                            double otherSpan = edge < 2
                                ? edgeSpan - monitor_i.screenHeight - monitor_i.bezelTop - monitor_i.bezelBottom
                                : edgeSpan - monitor_i.screenWidth - monitor_i.bezelLeft - monitor_i.bezelRight;

                            if (Math.Abs(otherSpan) < snapToMonitorThreshold ||
                                spansCorners(cornerDistances, corner, verticalNeighbour[corner], corners, deltaH, tolerance) ||
                                spansCorners(cornerDistances, corner, horizontalNeighbour[corner], corners, deltaW, tolerance))
                            {
                                //snap corner onto edge
                                edgesAligned[0] = edgesAligned[1] = true;
                                monitorSnapOffset.setValue(0, edgeOffset.X);
                                monitorSnapOffset.setValue(1, edgeOffset.Y);
                            }
                        }
                    }

                    if (snappedToCorner)
                    {
                        break;
                    }
                }
            }

            if (gui.WallView_.gapSize > 0)
            {
                for (int i = 0; i < 2; ++i)
                {
                    for (int j = 0; j < edgeAlignedMonitors[i].Count; ++j)
                    {
                        Monitor highlightMonitor = edgeAlignedMonitors[i][j];
                        bool bMatched = highlightMonitors.Contains(highlightMonitor);

                        if (bMatched == false)
                        {
                            highlightMonitors.Add(highlightMonitor);
                        }

                    }
                }

                if (highlightMonitors.Count > 0)
                {
                    highlightMonitors.Add(monitor);
                }
            }

            // Both flags come from the same alignment state, so the caller replaces both offset
            // components whenever any snap was found.
            x_valid = edgesAligned[0];
            y_valid = edgesAligned[1];
            return new Vec2(edgesAligned[0] ? monitorSnapOffset.x : 0, edgesAligned[1] ? monitorSnapOffset.y : 0);
        }

        /// <summary>
        /// Keeps one guide per distinct end point. End points are gathered in first-seen order
        /// using exact equality. For each one, the shortest line ending there is kept, and among
        /// equal lengths the first wins. The list passed in is refilled in place, so its order
        /// follows the end points.
        /// </summary>
        private void updateGuideLineList(ref List<GuideLine> guidelineList)
        {
            var lines = new List<GuideLine>();
            var endpoints = new List<Vec2>();

            //remove duplicate guidelines
            bool skip_line = false;

            for (int i = 0; i < guidelineList.Count; ++i)
            {
                skip_line = false;

                for (int j = 0; j < endpoints.Count; ++j)
                {
                    if (endpoints[j].x == guidelineList[i].end.x && endpoints[j].y == guidelineList[i].end.y)
                    {
                        skip_line = true;
                        break;
                    }
                }

                if (!skip_line)
                {
                    endpoints.Add(guidelineList[i].end);
                }
            }

            int minIndex = 0;
            double minDist = Double.MaxValue;

            for (int i = 0; i < endpoints.Count; ++i)
            {
                //choose the line that goes to a given endpoint with the shortest distance
                for (int j = 0; j < guidelineList.Count; ++j)
                {
                    if (guidelineList[j].end.x == endpoints[i].x && guidelineList[j].end.y == endpoints[i].y)
                    {
                        double dist = Vec2.distance(guidelineList[j].start, guidelineList[j].end);

                        if (dist < minDist)
                        {
                            minDist = dist;
                            minIndex = j;
                        }
                    }
                }

                lines.Add(guidelineList[minIndex]);
                minDist = Double.MaxValue;
            }

            guidelineList.Clear();

            for (int i = 0; i < lines.Count; ++i)
            {
                guidelineList.Add(lines[i]);
            }
        }
        #endregion

        #region controls
        /// <summary>
        /// Shifts the monitor by the offset with translate; a zero vector leaves it where
        /// setPosition put it.
        /// </summary>
        private void applyMonitorSnap(Monitor monitor, Vec2 offset)
        {
            monitor.translate(offset.x, offset.y);
        }

        #endregion

        #region monitor or device control panels
        /// <summary>
        /// Each toggle flips its flag. Measurements and grid snapping redraw at once, while monitor
        /// and guide snapping only affect the next drag.
        /// </summary>
        public void toggleMeasurements()
        {
            showMeasurements = !showMeasurements;
            gui.redrawCanvas();
        }

        public void toggleSnapToGrid(bool bSnapToGrid)
        {
            snapToGrid = !snapToGrid;
            gui.redrawCanvas();
        }

        public void toggleSnapToMonitors()
        {
            snapEnabled = !snapEnabled;
        }

        public void toggleSnapToGuides()
        {
            guidesEnabled = !guidesEnabled;
        }
        #endregion

        #region misc functions
        /// <summary>
        /// Turns the raw wheel delta into notches by integer division by 120, the WPF delta for one
        /// notch. 120 gives 1, -240 gives -2, and any delta smaller than 120 in size gives 0.
        /// </summary>
        private double getMouseDelta(MouseWheelEventArgs mouse_event)
        {
            int delta;
            delta = mouse_event.Delta;
            return delta / 120;
        }

        /// <summary>
        /// Refreshes the position, alignment and property panels from the monitor; null is ignored.
        /// </summary>
        private void enableMonitorInfo(Monitor monitor)
        {
            if (monitor != null)
            {
                gui.monitorDetail_.updateLocalPositionTextBox(monitor);
                gui.monitorDetail_.updateAlignment(monitor);
                gui.Monitor_.setMonitorProp(monitor);
            }
        }


        #endregion
    }
}
