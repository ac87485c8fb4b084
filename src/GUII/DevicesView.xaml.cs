/*
 * Shows the cascaded devices on a WPF canvas that can be zoomed and panned, and lets the user move
 * them and link one device to another. Every mouse handler converts client points to world
 * coordinates through clientToWorldCoordinates, which reads the shared cameraPosition and
 * scaleFactor. onMouseDown records the press and calls clickDisplay, which picks the selected
 * element and, when the press lands on a device, switches Global.configDevMode on for a link
 * gesture. onMouseMove then drags the selection, pans the camera, or only tracks the pointer in
 * link mode. onMouseUp either asks for a link through setDeviceMode after a cycle check, or saves
 * device positions. drawDisplayDevices rebuilds the whole canvas from that state on each redraw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;

using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Media;


using XSpliteS.UContrl;
using XSpliteS.Model;

namespace XSpliteS.GUII
{
    /// <summary>
    /// Interaction logic for devicesview.xaml
    /// </summary>
    public partial class DevicesView : UserControl
    {
        /// <summary>
        /// Element picked by clickDisplay, either a device or one of its sub-displays. While a
        /// press is held, onMouseMove moves it; when it is null, the same drag pans the camera
        /// instead.
        /// </summary>
        public VisualElement selectedDisplay;
        /// <summary>
        /// Client point of the current press. Non-null means a button is held; onMouseUp sets it
        /// back to null on every path, so a later move without a press neither drags nor pans.
        /// </summary>
        public Vec2 mouseDownPosition_d_;
        public bool moveToleranceExceeded_d_;
        public int SelectedDevId;
        /// <summary>
        /// Last pointer position in world coordinates, set by clickDisplay and by onMouseMove in
        /// the ConfigureDevices state. drawDisplayDevices uses it as the end of the pending link
        /// arrow and to mark the device under the pointer; it stays null until the first set.
        /// </summary>
        private Vec2 m_cur_mouse_pos;
        /// <summary>
        /// World point drawn at the centre of the canvas. setCameraPosition keeps each axis within
        /// -250000..250000.
        /// </summary>
        private Vec2 cameraPosition = new Vec2(0, 0);
        /// <summary>
        /// Screen pixels per world unit, applied by the canvas ScaleTransform; setScale keeps it
        /// within 0.05..10.
        /// </summary>
        private double scaleFactor = 0.25;
        /// <summary>
        /// World offset from the grabbed element's position to the pointer, so a drag keeps the
        /// grab point under the cursor. When nothing is grabbed it holds the pointer's world
        /// position at the press, and onMouseMove turns that into a pan displacement.
        /// </summary>
        private Vec2 relativeMousePosition = new Vec2(0, 0);
        private Vec2 resizeAnchorPoint = new Vec2(0, 0);
        private GridBackground gridBackground = new GridBackground();
        private List<GuideLine> horizontalGuides = new List<GuideLine>();
        private List<GuideLine> verticalGuides = new List<GuideLine>();
        private List<Model.Monitor> highlightMonitors = new List<Model.Monitor>();
        /// <summary>
        /// Client point of the last press. onMouseUp compares the release point with it to tell a
        /// plain click from a drag.
        /// </summary>
        public System.Windows.Point m_lastPt = new System.Windows.Point(0, 0);
        /// <summary>
        /// Indexed by device id minus one in getMediaElementById.
        /// </summary>
        private List<System.Windows.Controls.MediaElement> m_mediaElementVideoList = new List<System.Windows.Controls.MediaElement>();
        /// <summary>
        /// Localized message text loaded by switch_language.
        /// </summary>
        private string mDragToMainMainAlarm = "";

        /// <summary>
        /// Loads the language strings right after the XAML is built, so the message text matches
        /// Global.languageId from the start.
        /// </summary>
        public DevicesView()
        {
        InitializeComponent();

switch_language(Model.Global.languageId);

        }

        /// <summary>
        /// Reads the key dargMainDeviceToMainDevice in section dev of the file
        /// App_path/Data/Language/&lt;lang&gt;.txt. For example, lang "en" reads
        /// .../Data/Language/en.txt. The result is stored even when the lookup returns the empty
        /// default.
        /// </summary>
        public void switch_language(string lang)
        {
  string m_strContent;
string path = Global.App_path + "/Data/Language/" + lang + ".txt";
m_strContent = UtilityDll.ReadIniData("dev", "dargMainDeviceToMainDevice", "", path);

mDragToMainMainAlarm = m_strContent;

        }

        /// <summary>
        /// Device ids start at 1, so devId 3 reads index 2. Ids beyond the list count return null.
        /// </summary>
        private System.Windows.Controls.MediaElement getMediaElementById(int devId)
        {
            if (m_mediaElementVideoList != null)
            {
                int idx = devId - 1;
                if (devId <= m_mediaElementVideoList.Count)
                {
                    return m_mediaElementVideoList[idx];
                }
            }

            return null;
        }

        // Draw Devices
        public bool checkInNullSpace(double clientX, double clientY)
        {
            // Returns true when the world point lies outside the display wall's physical bounds,
            // tested with zero tolerance.
            Model.Rectangle bound = gui.displayWall.getPhysicalBounds();
            Model.Vec2 pt = this.clientToWorldCoordinates(clientX, clientY);
            if (bound.containsPoint(pt, 0.0))
            {
                return false;
            }
            return true;
        }




        /// <summary>
        /// Returns true only when an input is selected and the world point lies inside the
        /// rectangle built from that input's min and max corners. With no selected input it is
        /// always false.
        /// </summary>
        public bool checkInWindowSpace(double clientX, double clientY)
        {
            Vec2 pt = this.clientToWorldCoordinates(clientX, clientY);
            if (gui.selectedInput != null)
            {
                Rectangle bound = new Rectangle(gui.selectedInput.getXmin(), gui.selectedInput.getYmin(), gui.selectedInput.getXmax(), gui.selectedInput.getYmax());
                if (bound.containsPoint(pt, 0.0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same flow as setDeviceMode, but the device id comes straight from FromDevId with no
        /// device object. It also skips the window close on a mode change and the OpenMaxWindow_bk
        /// call.
        /// </summary>
        public void setDeviceMode2(uint FromDevId, uint ToDevId)
        {
            XSpliteS.GUII.Dlg.DeviceRealProperty dlg = new XSpliteS.GUII.Dlg.DeviceRealProperty();
            dlg.SetDevModeAnd(FromDevId, ToDevId);
            uint devId = FromDevId;
            // Ids start at 1; 0 stands for no device, so nothing is shown.
            if (devId >= 1)
            {
                SeldeNexSDK sdkInst = SeldeNexSDK.GetInst();
                EnumDeviceMode devMode = EnumDeviceMode.DeviceMode_MainDevice;

                bool invalidDeviceMode = false;
                // When connected, the mode is queried from hardware first. If that query fails,
                // the cached mode is used and the flag is still forced true, so the dialog opens.
                // When offline, only the cached lookup decides whether the dialog opens.
                if (Global.connectStatus)
                {
                    invalidDeviceMode = sdkInst.SeldeNex_QueryDeviceMode(devId, ref devMode);
                    if (!invalidDeviceMode)	// fail
                    {
                        devMode = sdkInst.GetDeviceMode(devId);
                        invalidDeviceMode = true;
                    }
                }
                else
                {
                    invalidDeviceMode = sdkInst.GetDeviceMode(devId, ref devMode);
                }

                if (invalidDeviceMode)
                {
                    dlg.setMode(devId, devMode);

                    // ShowDialog gives true only when the dialog is accepted. Cancel or close
                    // gives false or null, and then nothing is changed or saved.
                    bool? ret = dlg.ShowDialog();
                    if (ret == true)
                    {
                        // All modes and input lists are refreshed from hardware before the local
                        // model is edited, so the later steps work on current data.
                        if (Global.connectStatus)
                        {
                            sdkInst.SeldeNex_QueryAllDeviceMode();
                            sdkInst.SeldeNex_AllInputList();
                        }

                        SeldeNexModel SDK_Model = SeldeNexModel.GetInst();
                        EnumDeviceMode editedDevMode = EnumDeviceMode.DeviceMode_MainDevice;
                        dlg.getMode(ref editedDevMode);

                        // A non-zero ToDevId records the link From→To. Zero means no target: links
                        // of this device are deleted only when no other device links into it, that
                        // is when GetPreLinkedDevId finds no predecessor.
                        if (ToDevId != 0)
                        {
                            SDK_Model.updateDevLink_NextDevId(FromDevId, ToDevId);
                        }
                        else
                        {
                            uint PreDevId = 0;
                            bool bLinked = SDK_Model.GetPreLinkedDevId(devId, ref PreDevId);
                            if (!bLinked)
                            {
                                SDK_Model.deleteAllLinkWithDevId(devId, editedDevMode);
                            }
                        }

                        // The model and the SDK cache both get the new mode before channel names
                        // are matched and the input tree is rebuilt, so the tree reflects the new
                        // mode.
                        SDK_Model.updateDevMode(devId, editedDevMode);

                        sdkInst.UpdateDeviceMode(devId, editedDevMode);

                        SDK_Model.matchDeviceChannelName();
                        gui.gui_.InputSourcePanel.updateInputChannelTree();

                        // Both the device database and the link database are saved on every
                        // accepted edit, so links and modes persist together.
                        SDK_Model.saveDB();
                        SDK_Model.SaveDB_DevLinkdb();

                        // Windows tied to this device are dropped for its new mode before the
                        // redraw, so stale windows are not drawn.
                        gui.displayWall.DeleteWinListById(devId, editedDevMode);
                        gui.redrawCanvas();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the mode dialog for a link from FromDevId to ToDevId and applies the result;
        /// onMouseUp calls it when a link drag ends on another device. A null device does nothing.
        /// After acceptance it refreshes from hardware, updates links and mode, persists both
        /// databases and redraws.
        /// </summary>
        public void setDeviceMode(uint FromDevId, uint ToDevId, SeldeNexDevice device)
        {
            if (null != device)
            {
                XSpliteS.GUII.Dlg.DeviceRealProperty dlg = new XSpliteS.GUII.Dlg.DeviceRealProperty();
                dlg.SetDevModeAnd(FromDevId, ToDevId);
                uint devId = device.devId;

                if (devId >= 1)
                {
                    SeldeNexSDK sdkInst = SeldeNexSDK.GetInst();
                    EnumDeviceMode devMode = EnumDeviceMode.DeviceMode_MainDevice;

                    // The flag is true when a current mode was obtained. When connected, a failed
                    // hardware query falls back to the cached mode; when offline, the cached
                    // lookup alone decides.
                    bool invalidDeviceMode = false;
                    if (Global.connectStatus)
                    {
                        invalidDeviceMode = sdkInst.SeldeNex_QueryDeviceMode(devId, ref devMode);
                        if (!invalidDeviceMode)	// fail
                        {
                            devMode = sdkInst.GetDeviceMode(devId);
                            invalidDeviceMode = true;
                        }
                    }
                    else
                    {
                        invalidDeviceMode = sdkInst.GetDeviceMode(devId, ref devMode);
                    }

                    if (invalidDeviceMode)
                    {
                        dlg.setMode(devId, devMode);

                        bool? ret = dlg.ShowDialog();
                        if (ret == true)
                        {
                            EnumDeviceMode editedDevMode = EnumDeviceMode.DeviceMode_MainDevice;
                            dlg.getMode(ref editedDevMode);
                            if (Global.connectStatus)
                            {
                                // Windows are closed, with window argument 0, only when the old
                                // and new mode values differ in parity. For example, mode value 2
                                // to 3 closes them, while 2 to 4 does not.
                                if ((((uint)devMode % 2 == 0) && ((uint)editedDevMode % 2 != 0)) || (((uint)devMode % 2 != 0) && ((uint)editedDevMode % 2 == 0)))
                                {
                                    sdkInst.SeldeNex_CloseWindow(devId, 0);
                                }
                                sdkInst.SeldeNex_QueryAllDeviceMode();
                                sdkInst.SeldeNex_AllInputList();
                            }

                            SeldeNexModel SDK_Model = SeldeNexModel.GetInst();
                            // A non-zero ToDevId records the link. Zero clears this device's links
                            // only when nothing links into it.
                            if (ToDevId != 0)
                            {
                                SDK_Model.updateDevLink_NextDevId(FromDevId, ToDevId);
                            }
                            else
                            {
                                uint PreDevId = 0;
                                bool bLinked = SDK_Model.GetPreLinkedDevId(devId, ref PreDevId);
                                if (!bLinked)
                                {
                                    SDK_Model.deleteAllLinkWithDevId(devId, editedDevMode);
                                }
                            }

                            SDK_Model.updateDevMode(devId, editedDevMode);

                            sdkInst.UpdateDeviceMode(devId, editedDevMode);

                            // Update InputSource
                            SDK_Model.matchDeviceChannelName();
                            gui.gui_.InputSourcePanel.updateInputChannelTree();

                            SDK_Model.saveDB();
                            SDK_Model.SaveDB_DevLinkdb();

                            // After the device's windows are removed, OpenMaxWindow_bk runs before
                            // the redraw, so the canvas shows its result.
                            gui.displayWall.DeleteWinListById(devId, editedDevMode);
                            gui.InputPanel.OpenMaxWindow_bk();
                            gui.redrawCanvas();
                        }
                    }
                }
            }


        }

        // Event handlers
        public void onContextMenu(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests a right click in world coordinates against device bodies and forwards the
            // event to the matching device's own handler. Clicks elsewhere are ignored.
            double clientX, clientY;

            System.Windows.Point mousePos;
            mousePos = e.GetPosition((IInputElement)sender);
            clientX = mousePos.X;
            clientY = e.GetPosition((IInputElement)sender).Y;

            Model.Vec2 pt = clientToWorldCoordinates(clientX, clientY);
            System.Windows.Point clientPos;
            clientPos = new System.Windows.Point(clientX, clientY);

            // Passed by ref so the lookup can supply the device it finds.
            SeldeNexDevice device = new SeldeNexDevice();
            bool isGet = gui.displayWall.GetDeviceBodyByPosition(pt.x, pt.y, ref device);
            if (isGet)
            {
                // set Dev mode
                device.Window_MouseRightButtonDown(sender, e);
            }
        }

        public void onMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a press. A release over a different device while in link mode asks for a link;
            // otherwise device positions are saved. On every path except a same-point click it
            // then resets the drag state, restores the cursor and clears guide lines.
            double clientX, clientY;

            System.Windows.Point mousePos;
            mousePos = e.GetPosition((IInputElement)sender);
            clientX = mousePos.X;
            clientY = e.GetPosition((IInputElement)sender).Y;

            Vec2 lastPosition = this.clientToWorldCoordinates(clientX, clientY);
            System.Windows.Point clientPos;
            clientPos = new System.Windows.Point(clientX, clientY);

            // A release at exactly the press point counts as a click, not a drag. It clears the
            // press and returns before any link, position save or cursor reset.
            if (this.m_lastPt == clientPos)
            {
                mouseDownPosition_d_ = null;
                return;
            }

            // clickDisplay set link mode when the press landed on a device. Here the release point
            // picks the target device.
            if (Global.configDevMode)
            {
                SeldeNexDevice device = null;

                bool isGet = gui.displayWall.GetDeviceByPosition(lastPosition.x, lastPosition.y, ref device);
                // Releasing on the source device itself does nothing.
                if (isGet && Global.LinedFromDevId != device.devId)
                {
                    List<uint> list = new List<uint>();
                    SeldeNexSDK.GetInst().GetLinedDevicesList(Global.LinedFromDevId, ref list);
                    uint w_devId = Global.LinedFromDevId;
                    uint nextDevId = 0;

                    // judge whether it leads to circular loop
                    bool isCycle = false;
                    // Walks predecessors back from the source. If the target is already upstream
                    // of the source, the link source→target would close a loop. For example, with
                    // links 1→2 and 2→3, a drag from 3 to 1 walks 3→2→1, matches 1 and sets
                    // isCycle. The walk is capped at twice the count of device IPs, so an existing
                    // loop cannot spin forever.
                    uint IpCount = (uint)SeldeNexModel.GetDevIPList().Count;
                    int k = 0;
                    while (SeldeNexModel.GetInst().GetPreLinkedDevId(w_devId, ref nextDevId))
                    {
                        ++k;
                        if (k > IpCount * 2)
                        {
                            break;
                        }
                        if (device.devId == nextDevId)
                        {
                            isCycle = true;
                            break;
                        }
                        w_devId = nextDevId;
                    }

                    if (!isCycle)
                    {
                        EnumDeviceMode devMode = EnumDeviceMode.DeviceMode_MainDevice;
                        SeldeNexSDK.GetInst().GetDeviceMode(device.devId, ref devMode);
                        this.setDeviceMode(Global.LinedFromDevId, device.devId, device);
                    }
                    else
                    {
                        // On a cycle, the dialog still opens, but only when the source is in
                        // main-device mode.
                        EnumDeviceMode fromMode = EnumDeviceMode.DeviceMode_MainDevice;
                        EnumDeviceMode toMode = EnumDeviceMode.DeviceMode_MainDevice;

                        SeldeNexSDK.GetInst().GetDeviceMode(Global.LinedFromDevId, ref fromMode);
                        SeldeNexSDK.GetInst().GetDeviceMode(device.devId, ref toMode);
                        if (fromMode == EnumDeviceMode.DeviceMode_MainDevice)
                        {
                            this.setDeviceMode(Global.LinedFromDevId, device.devId, device);
                        }
                    }
                }
            }
            else // not config device
            {
                // Unit positions are stored on every drag release, so InitDisplayDevice can
                // restore them later.
                gui.displayWall.SaveDevicePos();


                // A release over empty space that is also outside the selected input returns
                // early. The press is cleared, but offsets, cursor and guides are left as they
                // are.
                if (checkInNullSpace(clientX, clientY) == true &&
                   checkInWindowSpace(clientX, clientY) == false)
                {
                    mouseDownPosition_d_ = null;
                    return;
                }
            }

            lastPosition.subtract(relativeMousePosition);
            // Offsets are reset so the next press starts from a clean grab state.
            relativeMousePosition.x = 0;
            relativeMousePosition.y = 0;
            resizeAnchorPoint.x = 0;
            resizeAnchorPoint.y = 0;
            mouseDownPosition_d_ = null;


            Cursor oldc = gui.gui_.Cursor;
            // Restores the arrow cursor after the SizeAll cursor set during a drag.
            gui.gui_.Cursor = Cursors.Arrow;
            this.clearGuideLines();
        }

        /// <summary>
        /// Returns the device whose physical bounds contain the pointer, or null. It scans from
        /// last to first, so the device drawn last, which is on top, wins where devices overlap.
        /// </summary>
        public Model.SeldeNexDevice GetDeviceRef(object sender, MouseButtonEventArgs e)
        {
            double clientX, clientY;

            System.Windows.Point mousePos;
            mousePos = e.GetPosition((IInputElement)sender);
            clientX = mousePos.X;
            clientY = e.GetPosition((IInputElement)sender).Y;

            System.Windows.Point clientPos;
            clientPos = new System.Windows.Point(clientX, clientY);

            Model.Vec2 pt = this.clientToWorldCoordinates(clientX, clientY);
            for (int i = gui.displayWall.seldeNexDevices.Count - 1; i >= 0; i--)
            {
                Model.SeldeNexDevice device = gui.displayWall.seldeNexDevices[i];
                Model.Rectangle ImBound = device.getPhysicalBounds();
                if (ImBound.containsPoint(new Model.Vec2(pt.x, pt.y), 0.0))
                {
                    return device;
                }
            }

            return null;
        }

        /// <summary>
        /// Records the press in both client fields and stores the pointer's world position as the
        /// pan basis. clickDisplay may then replace that with a grab offset, and the canvas is
        /// redrawn to show the new selection. Focus is taken so the control receives keyboard
        /// input.
        /// </summary>
        public void onMouseDown(object sender, MouseButtonEventArgs e)
        {
            double clientX, clientY;
            System.Windows.Point mousePos;
            mousePos = e.GetPosition((IInputElement)sender);
            clientX = mousePos.X;
            clientY = e.GetPosition((IInputElement)sender).Y;
            mouseDownPosition_d_ = new Vec2(clientX, clientY);

            m_lastPt.X = clientX;
            m_lastPt.Y = clientY;

            relativeMousePosition = this.clientToWorldCoordinates(clientX, clientY);

            this.Focus();

            this.clickDisplay(sender, e);
            gui.redrawCanvas();
        }

        public void onMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double oldScale = this.scaleFactor;
            // getMouseDelta yields whole notches, so one notch up multiplies the scale by 1.1 and
            // one notch down by 0.9. For example, 0.25 becomes 0.275 after one notch up.
            double delta = this.getMouseDelta(e);
            double scaleFactor = this.scaleFactor * (1.0 + delta / 10.0);
            this.setScale(scaleFactor);
            // Re-read after clamping, so the camera step uses the scale actually applied.
            scaleFactor = this.scaleFactor;
            DependencyObject Parentobj = VisualTreeHelper.GetParent(this);
            double x = 0, y = 0;
            double physical_x = 0, physical_y = 0;
            double width = Model.gui.mainCanvas.ActualWidth;
            double height = Model.gui.mainCanvas.ActualHeight;
            Vector offset = VisualTreeHelper.GetOffset(Model.gui.main_canvas_outer); //获取控件相对屏幕左上角的(x,y) 偏移
            physical_x = offset.X;
            physical_y = offset.Y;
            // Rectangle of the visible canvas area: the outer container's offset and the main
            // canvas size, the same rectangle clientToWorldCoordinates builds.
            Rect oRect = new Rect();
            Size size = new Size();      //子矩形的大小
            size.Width = width;
            size.Height = height;

            oRect.X = physical_x;
            oRect.Y = physical_y;
            oRect.Size = size;
            System.Windows.Point pt;
            pt = e.GetPosition((IInputElement)sender);
            x = pt.X;
            y = e.GetPosition((IInputElement)sender).Y;

            // utility.getZoomToPointPos derives the new camera from the pointer, the canvas
            // rectangle and the old and new scales. The result goes through setCameraPosition, so
            // its limits still apply.
            Model.Vec2 new_cameraPosition = utility.getZoomToPointPos(new Model.Vec2(x, y), oRect, oldScale, scaleFactor, this.cameraPosition);
            this.setCameraPosition(new_cameraPosition.x, new_cameraPosition.y);


            // Redraws only in the ConfigureDevices state, through the shared DevicesView_
            // instance.
            if (State.ConfigureDevices == Model.gui.state)
            {
                Model.gui.DevicesView_.drawDisplayDevices(Model.gui.mainCanvas, width, height);
            }

        }

        /// <summary>
        /// Handles pointer moves. lastPosition is the pointer's world position minus
        /// relativeMousePosition, which is the grabbed element's new origin when something is
        /// selected, or the pan displacement when nothing is.
        /// </summary>
        public void onMouseMove(object sender, MouseEventArgs e)
        {
            double clientX, clientY;
            System.Windows.Point mousePos;
            mousePos = e.GetPosition((IInputElement)sender);
            clientX = mousePos.X;
            clientY = e.GetPosition((IInputElement)sender).Y;


            Vec2 pt_d = this.clientToWorldCoordinates(clientX, clientY);
            Vec2 lastPosition = Vec2.difference(pt_d, relativeMousePosition);

            if (State.ConfigureDevices == Model.gui.state)
            {
                // Tracked even without a press, so the pending link arrow can follow the pointer.
                m_cur_mouse_pos = pt_d;

                if (mouseDownPosition_d_ != null)
                {
                    // In link mode the press is a link gesture, so nothing is dragged or panned
                    // here.
                    if (Global.configDevMode)
                    {
                        return;
                    }

                    if (selectedDisplay != null)
                    {
                        VisualElement move_element = selectedDisplay;
                        // Example: an element at x=100 grabbed at x=130 has offset 30; with the
                        // pointer at x=200 it moves to 170.
                        move_element.setPosition(lastPosition.x, lastPosition.y);
                        gui.gui_.Cursor = Cursors.SizeAll;
                        gui.redrawCanvas();
                    }
                    else
                    {
                        // Moving the camera against the displacement makes the view follow the
                        // pointer. For example, a displacement of +40 with the camera at 500 gives
                        // 460.
                        lastPosition.x = cameraPosition.x - lastPosition.x;
                        lastPosition.y = cameraPosition.y - lastPosition.y;
                        this.setCameraPosition(lastPosition.x, lastPosition.y);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the device list from m_devIpLists, giving ids 1..n in list order. Without
        /// stored positions, devices sit in a row 1250 world units apart starting at xDeviceOffset;
        /// with the defaults they go to x = 1250, 2500, 3750 at y = -500. A position stored in
        /// VisualElementPosManager overrides the row placement.
        /// </summary>
        public void InitDisplayDevice(double xDeviceOffset = 1250, double yDeviceOffset = -500, double height = 500)
        {
            Model.gui.displayWall.seldeNexDevices.Clear();

            int iCount = SeldeNexModel.m_devIpLists.Count;
            for (int i = 0; i < iCount; ++i)
            {
                var devIP = SeldeNexModel.m_devIpLists[i];

                Model.SeldeNexDevice z_device = new Model.SeldeNexDevice();
                z_device.Id = (uint)(1 + i);
                z_device.devId = z_device.Id;
                double xPos1 = 1250 * i + xDeviceOffset;
                double yPos1 = yDeviceOffset;
                Vec2 position1 = new Vec2();
                if (ModelDatas.VisualElementPosManager.GetInst().GetPos(z_device.Id, ref position1))
                {
                    xPos1 = position1.x;
                    yPos1 = position1.y;
                }
                z_device.InitPosition(xPos1, yPos1);
                Model.gui.displayWall.seldeNexDevices.Add(z_device);
            }
        }

        /// <summary>
        /// Clears and rebuilds every child of the canvas, so each call must draw everything. Draw
        /// order is grid, devices, link curves, link-mode markers, then video when playing; later
        /// children appear on top.
        /// </summary>
        public void drawDisplayDevices(Canvas context, double width, double height)
        {
            context.Children.Clear();
            this.Background = System.Windows.Media.Brushes.White;
            context.Background = System.Windows.Media.Brushes.White;

            // Calculate the half of width and height, and find the center position of canvas.
            double halfWidth = width / 2.0;
            double halfHeight = height / 2.0;
            int i;

            System.Windows.Media.ScaleTransform sTrans = new System.Windows.Media.ScaleTransform();
            System.Windows.Media.TranslateTransform translate = new System.Windows.Media.TranslateTransform();

            // Scale about the origin, then translate. A world point p lands at half the canvas
            // size plus (p - camera) * scale. For example, with width 800, camera x 1000 and scale
            // 0.25: 250 + (400 - 250) = 400, the canvas centre.
            sTrans.CenterX = 0;
            sTrans.CenterY = 0;
            sTrans.ScaleX = scaleFactor;
            sTrans.ScaleY = scaleFactor;
            translate.X = halfWidth - cameraPosition.x * scaleFactor;
            translate.Y = halfHeight - cameraPosition.y * scaleFactor;

            System.Windows.Media.TransformGroup transformGroup = new System.Windows.Media.TransformGroup();
            transformGroup.Children.Add(sTrans);
            transformGroup.Children.Add(translate);
            System.Windows.Media.Transform curTransform = context.RenderTransform;
            context.RenderTransform = transformGroup;

            //Background
            this.gridBackground.drawGrid(context, width, height, this.cameraPosition, this.scaleFactor, Model.gui.measurementUnits);

            //Display wall.
            int deviceCount = Model.gui.displayWall.seldeNexDevices.Count;
            for (i = 0; i < deviceCount; ++i)
            {
                Model.SeldeNexDevice sRectangle = Model.gui.displayWall.seldeNexDevices[i];
                bool highlight = false;
                if (selectedDisplay != null)
                {
                    uint selectedDisplayId = selectedDisplay.Id;
                }
                Dictionary<uint, uint> NewId_Ori_MONITOR_ROTATE = new Dictionary<uint, uint> { };
                for (int j = 0; j < Model.gui.displayWall.monitors.Count; j++)
                {
                    uint j_Id = Model.gui.displayWall.monitors[j].Id;
                    NewId_Ori_MONITOR_ROTATE[j_Id] = (uint)Model.gui.displayWall.monitors[j].rotation;
                }
                // Each device adds its own shapes to the canvas, given the current scale and its
                // Id.
                sRectangle.draw(context, highlight, scaleFactor, 0, sRectangle.Id);
            }

            //Draw links between source and destination devices.
            ObservableCollection<RENTAREN_DEVICE_IP> outList = SeldeNexModel.GetDevIPList();
            deviceCount = outList.Count;
            for (int i2 = 0; i2 < deviceCount; ++i2)
            {

                RENTAREN_DEVICE_IP a = outList[i2];
                // Unit ids are list position plus one, matching the ids set in InitDisplayDevice.
                uint firstDevId = (uint)(i2 + 1);
                uint secondDevId = firstDevId + 1;
                secondDevId = a.DevLink_NextDevId;
                EnumDeviceMode firstDevMode = SeldeNexSDK.GetInst().GetDeviceMode(firstDevId);
                EnumDeviceMode secondDevMode = SeldeNexSDK.GetInst().GetDeviceMode(secondDevId);
                SeldeNexDevice device1 = new SeldeNexDevice();
                SeldeNexDevice device2 = new SeldeNexDevice();
                bool ok1 = gui.displayWall.GetSeldeNexDevById(firstDevId, ref device1);
                bool ok2 = gui.displayWall.GetSeldeNexDevById(secondDevId, ref device2);

                if (ok1)
                {
                    // A curve is drawn only when the next device exists and is not in main-device
                    // mode.
                    if (ok2 && secondDevMode != EnumDeviceMode.DeviceMode_MainDevice)
                    {
                        Vec2 pos1 = device1.subInputId;
                        Vec2 pos2 = device2.subInputId;

                        // getDevicesBezierCurve adds its arrowhead to the canvas itself, before
                        // this path is added.
                        System.Windows.Shapes.Path devicesBezierCurve = getDevicesBezierCurve(pos1, pos2, scaleFactor, context);
                        context.Children.Add(devicesBezierCurve);

                    }
                }
            }

            // Link mode markers: a green dot on the source device, a green arrow from it to the
            // pointer, and a green dot on any device under the pointer.
            if (Global.configDevMode)
            {
                Vec2 pt;
                uint curDevId = 0;
                for (i = 0; i < deviceCount; ++i)
                {
                    curDevId = Global.LinedFromDevId;
                    Model.SeldeNexDevice sRectangle = Model.gui.displayWall.seldeNexDevices[i];
                    if (sRectangle.devId == curDevId)
                    {
                        pt = sRectangle.subInputId;
                        utility.drawSolidPoint(context, pt, 25, 1.0, System.Windows.Media.Brushes.Green);
                        break;
                    }
                }

                // curDevId still holds Global.LinedFromDevId from the loop above.
                for (i = 0; i < deviceCount; ++i)
                {
                    Model.SeldeNexDevice sRectangle = Model.gui.displayWall.seldeNexDevices[i];
                    if (sRectangle.devId == curDevId)
                    {
                        Vec2 start = sRectangle.subInputId;
                        // No pointer position has been tracked yet, so there is no arrow end.
                        if (m_cur_mouse_pos == null)
                            break;
                        Vec2 end = m_cur_mouse_pos;
                        utility.drawDeviceLinkArrow(context, start, end, 10.0, 10.0, scaleFactor, Brushes.Green);
                        break;
                    }
                }

                if (m_cur_mouse_pos != null)
                {
                    SeldeNexDevice device = null;
                    if (Model.gui.displayWall.GetDeviceByPosition(m_cur_mouse_pos.x, m_cur_mouse_pos.y, ref device))
                    {
                        pt = device.subInputId;
                        utility.drawSolidPoint(context, pt, 25, 1.0, System.Windows.Media.Brushes.Green);
                    }
                }
            }

            /*画数字墙的视频画面，叉*/
            double clipX = 0.0, clipY = 0.0;
            // While playing, each device's four sub-displays each show one quadrant of the sample
            // video.
            if (Global.bPlaying)
            {
                for (i = 0; i < Model.gui.displayWall.seldeNexDevices.Count; ++i)
                {
                    for (int jj3 = 0; jj3 < 4; ++jj3)
                    {
                        Model.Display monitor = Model.gui.displayWall.seldeNexDevices[i].subDisplay[jj3];
                        uint monitorId = monitor.Id;

                        ClipWindowAnimationSpace.ClipWindowAnimation clipAni = new ClipWindowAnimationSpace.ClipWindowAnimation();


                        if (monitor != null && Model.gui.InputPanel.mediaElementSample != null)
                        {
                            // rectagle drawing.
                            System.Windows.Shapes.Rectangle uiRect = new System.Windows.Shapes.Rectangle();
                            System.Windows.Media.PathGeometry clipGeometry = new System.Windows.Media.PathGeometry();

                            System.Windows.Media.VisualBrush videoBrush = new System.Windows.Media.VisualBrush();
                            videoBrush.Visual = Model.gui.InputPanel.mediaElementSample;

                            double videoWidth = Model.gui.InputPanel.mediaElementSample.Width;
                            double videoHeight = Model.gui.InputPanel.mediaElementSample.Height;

                            System.Windows.Media.RectangleGeometry clipRg = new System.Windows.Media.RectangleGeometry();

                            // (monitorId - 1) % 4 picks the quadrant: 0 is top-left, 1 top-right,
                            // 2 bottom-left, 3 bottom-right. For example, monitorId 6 gives 1, so
                            // hv=0 and wv=1. The rectangle is made twice the monitor size and
                            // shifted left by one width, so its top-right quarter sits on the
                            // monitor.
                            int iv = (int)(monitorId - 1) % 4;
                            int hv = iv / 2;
                            int wv = iv % 2;
                            double startX = monitor.getXminWithFrame() - monitor.m_width * wv;
                            double startY = monitor.getYminWithFrame() - monitor.m_height * hv;//以及显示器的位置信息
                            clipX = wv * monitor.m_width;
                            clipY = hv * monitor.m_height;
                            // The clip is in the rectangle's own coordinates, so it keeps only the
                            // quarter that lies over the monitor.
                            Rect clipPartRect = new System.Windows.Rect(clipX, clipY, monitor.m_width, monitor.m_height);
                            clipRg.Rect = clipPartRect;

                            clipGeometry.AddGeometry(clipRg);

                            uiRect.Stretch = System.Windows.Media.Stretch.UniformToFill; ////UniformToFill是根据显示器区域等比拉伸，而Fill是强制拉伸
                            uiRect.Fill = videoBrush;
                            System.Windows.Controls.Canvas.SetLeft(uiRect, startX);
                            System.Windows.Controls.Canvas.SetTop(uiRect, startY);
                            uiRect.Width = monitor.m_width * 2;
                            uiRect.Height = monitor.m_height * 2;
                            uiRect.Clip = clipGeometry;
                            context.Children.Add(uiRect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Head sizes are divided by scale so they stay the same size on screen after the canvas
        /// transform. For example, headWidth 1 at scale 0.25 becomes 4 world units, which is 1
        /// pixel. The stroke expression reduces to 10 world units.
        /// </summary>
        private void drawDeviceCurveArrow(Canvas context, Vec2 start, Vec2 end, double headLength, double headWidth, double scale)
        {
            CurveArrow arrow = new CurveArrow();
            arrow.X1 = start.x;
            arrow.Y1 = start.y;
            arrow.X2 = end.x;
            arrow.Y2 = end.y;
            arrow.HeadWidth = headWidth / scale;
            arrow.HeadLength = headLength / scale;
            arrow.StrokeThickness = 10.0 * scale / scale;
            arrow.Stroke = System.Windows.Media.Brushes.Red;
            context.Children.Add(arrow);
        }

        /// <summary>
        /// Builds a cubic Bezier curve from pos1 to pos2 whose control points lie a quarter of the
        /// distance away, at +45° from pos1 and -135° from pos2 relative to the Atan angle. For
        /// example, (0,0) to (100,0) gives controls of about (17.7, 17.7) and (82.3, -17.7), an
        /// S-shaped curve. It also adds an arrowhead from the second control point to pos2.
        /// </summary>
        private System.Windows.Shapes.Path getDevicesBezierCurve(Vec2 pos1, Vec2 pos2, double scaleFactor, Canvas context)
        {
            System.Windows.Media.PathFigure figure = new System.Windows.Media.PathFigure();
            figure.StartPoint = new System.Windows.Point(pos1.x, pos1.y);
            Vec2 control1 = new Vec2();
            Vec2 control2 = new Vec2();
            double dy = pos2.y - pos1.y;
            double dx = pos2.x - pos1.x;
            double length = Math.Sqrt(dy * dy + dx * dx);
            double angle = Math.Atan(dy / dx);
            control1.x = pos1.x + length * Math.Sin(angle + Math.PI / 4) * 0.25;
            control1.y = pos1.y + length * Math.Cos(angle + Math.PI / 4) * 0.25;
            control2.x = pos2.x + length * Math.Sin(angle - Math.PI * 3 / 4) * 0.25;
            control2.y = pos2.y + length * Math.Cos(angle - Math.PI * 3 / 4) * 0.25;

            System.Windows.Media.BezierSegment bezier = new System.Windows.Media.BezierSegment();
            bezier.Point1 = new System.Windows.Point(control1.x, control1.y);
            bezier.Point2 = new System.Windows.Point(control2.x, control2.y);
            bezier.Point3 = new System.Windows.Point(pos2.x, pos2.y);
            figure.Segments.Add(bezier);

            List<System.Windows.Media.PathFigure> figures = new List<System.Windows.Media.PathFigure>();
            figures.Add(figure);
            System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry(figures.ToArray());

            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
            path.Stroke = System.Windows.Media.Brushes.Red;
            // The stroke is 10 world units, so its screen width grows and shrinks with zoom.
            path.StrokeThickness = 10.0;
            path.Data = geometry;

            drawDeviceCurveArrow(context, control2, pos2, 1.0, 1.0, this.scaleFactor);
            return path;
        }

        /// <summary>
        /// Builds an S-shaped Bezier curve whose two control points both sit at the vertical
        /// midpoint, one above each end. For example, (0,0) to (100,200) gives controls (0,100) and
        /// (100,100).
        /// </summary>
        private System.Windows.Shapes.Path getDevice2OutputBezierCurve(Vec2 pos1, Vec2 pos2, double scaleFactor)
        {
            System.Windows.Media.PathFigure figure = new System.Windows.Media.PathFigure();
            figure.StartPoint = new System.Windows.Point(pos1.x, pos1.y);
            Vec2 control1 = new Vec2();
            Vec2 control2 = new Vec2();
            double dy = pos2.y - pos1.y;
            control1.x = pos1.x;
            control1.y = pos1.y + 2.0 * dy / 4.0;
            control2.x = pos2.x;
            control2.y = pos1.y + 2.0 * dy / 4.0;

            System.Windows.Media.BezierSegment bezier = new System.Windows.Media.BezierSegment();
            bezier.Point1 = new System.Windows.Point(control1.x, control1.y);
            bezier.Point2 = new System.Windows.Point(control2.x, control2.y);
            bezier.Point3 = new System.Windows.Point(pos2.x, pos2.y);
            figure.Segments.Add(bezier);

            List<System.Windows.Media.PathFigure> figures = new List<System.Windows.Media.PathFigure>();
            figures.Add(figure);
            System.Windows.Media.PathGeometry geometry = new System.Windows.Media.PathGeometry(figures.ToArray());

            System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
            path.Stroke = System.Windows.Media.Brushes.Black;
            path.StrokeThickness = 10.0 * scaleFactor / scaleFactor;
            path.Data = geometry;
            return path;
        }

        /// <summary>
        /// Draws input windows instead of devices, using the same camera transform. For each input,
        /// the sample video is stretched over the input rectangle and clipped to the frameless
        /// screens of monitors at indices (WinId - 1) * 4 up to but excluding WinId * 4. For
        /// example, WinId 2 uses monitors 4..7. The canvas's parent must be a Grid, or the cast
        /// throws InvalidCastException.
        /// </summary>
        public void draw(Canvas context, double width, double height)
        {
            context.Children.Clear();
            this.Background = System.Windows.Media.Brushes.White;
            Grid gridTmp = (Grid)VisualTreeHelper.GetParent(context);
            gridTmp.Background = System.Windows.Media.Brushes.White;
            context.Background = System.Windows.Media.Brushes.White;

            // Calculate the half of width and height, and find the center position of canvas.
            double halfWidth = width / 2.0;
            double halfHeight = height / 2.0;
            int i;

            System.Windows.Media.ScaleTransform sTrans = new System.Windows.Media.ScaleTransform();
            System.Windows.Media.TranslateTransform translate = new System.Windows.Media.TranslateTransform();

            sTrans.CenterX = 0;
            sTrans.CenterY = 0;
            sTrans.ScaleX = this.scaleFactor;
            sTrans.ScaleY = this.scaleFactor;
            translate.X = halfWidth - cameraPosition.x * scaleFactor;
            translate.Y = halfHeight - cameraPosition.y * scaleFactor;

            System.Windows.Media.TransformGroup transformGroup = new System.Windows.Media.TransformGroup();
            transformGroup.Children.Add(sTrans);
            transformGroup.Children.Add(translate);
            System.Windows.Media.Transform curTransform = context.RenderTransform;
            context.RenderTransform = transformGroup;

            //Background
            gridBackground.drawGrid(context, width, height, this.cameraPosition, this.scaleFactor, Model.gui.measurementUnits);

            if (Model.gui.displayWall.inputs.Count > 0)
            {
                for (i = 0; i < Model.gui.displayWall.inputs.Count; ++i)
                {
                    Model.Input inputTmp = Model.gui.displayWall.inputs[i];
                    Model.Rectangle inputBoundTmp = inputTmp.getRectangle();
                    uint winIdTmp = inputTmp.WinId;
                    double xMin = inputBoundTmp.min.x;
                    double yMin = inputBoundTmp.min.y;

                    ClipWindowAnimationSpace.ClipWindowAnimation clipAni = new ClipWindowAnimationSpace.ClipWindowAnimation();

                    uint startMonitorId = (winIdTmp - 1) * 4;
                    uint endMonitorId = winIdTmp * 4;
                    for (int iTmp = 0; iTmp < Model.gui.displayWall.monitors.Count; ++iTmp)
                    {
                        if (iTmp >= startMonitorId && iTmp < endMonitorId)
                        {
                            Model.Monitor monitor = Model.gui.displayWall.monitors[iTmp];
                            Model.Rectangle bound = monitor.getScreenBoundNoFrame();
                            // Clip rectangles are made relative to the input's top-left corner,
                            // because Clip is in the rectangle's own coordinates.
                            clipAni.AddRectangle(bound.min.x - xMin, bound.min.y - yMin, bound.width(), bound.height());
                        }
                    }

                    System.Windows.Shapes.Rectangle uiRect = new System.Windows.Shapes.Rectangle();
                    System.Windows.Media.PathGeometry clipGeometry = clipAni.getPathGeometry();

                    if (Model.gui.InputPanel.mediaElementSample != null)
                    {
                        System.Windows.Media.VisualBrush videoBrush = new System.Windows.Media.VisualBrush();
                        videoBrush.Visual = Model.gui.InputPanel.mediaElementSample;
                        uiRect.Stretch = System.Windows.Media.Stretch.Fill;
                        uiRect.Fill = videoBrush;
                        System.Windows.Controls.Canvas.SetLeft(uiRect, inputBoundTmp.min.x);
                        System.Windows.Controls.Canvas.SetTop(uiRect, inputBoundTmp.min.y);
                        uiRect.Width = inputBoundTmp.width();
                        uiRect.Height = inputBoundTmp.height();
                        uiRect.Clip = clipGeometry;
                        context.Children.Add(uiRect);
                    }
                }
            }
        }

        public void update()
        {
            double oldCameraX = this.cameraPosition.x;
            double oldCameraY = this.cameraPosition.y;
            double oldZoom = this.scaleFactor;

            if (oldCameraX != this.cameraPosition.x || oldCameraY != this.cameraPosition.y)
            {
                this.setCameraPosition(oldCameraX, oldCameraY);
            }

            if (oldZoom != this.scaleFactor)
            {
                this.setScale(oldZoom);
            }
        }

        /// <summary>
        /// Clears the selection, then hit-tests sub-displays and then whole devices at the world
        /// point. A device hit replaces any sub-display hit and stores the grab offset. The break
        /// in the first loop leaves only the sub-display loop, so a hit on an earlier device
        /// replaces one on a later device.
        /// </summary>
        private void clickDisplay(object sender, MouseButtonEventArgs e)
        {
            double clientX, clientY;
            System.Windows.Point mousePos;
            mousePos = e.GetPosition((IInputElement)sender);
            clientX = mousePos.X;
            clientY = e.GetPosition((IInputElement)sender).Y;


            Model.SeldeNexDevice device_o = null;
            Model.Vec2 pt = this.clientToWorldCoordinates(clientX, clientY);
            this.m_cur_mouse_pos = pt;
            this.selectDeviceDisplay(null);

            for (int i = gui.displayWall.seldeNexDevices.Count - 1; i >= 0; i--)
            {
                device_o = gui.displayWall.seldeNexDevices[i];
                {
                    {
                        //左侧屏幕判断
                        for (int jj = 0; jj < 4; ++jj)
                        {
                            Model.Display left = gui.displayWall.seldeNexDevices[i].subDisplay[jj];
                            if (left.getPhysicalBounds().containsPoint(new Model.Vec2(pt.x, pt.y), 0.0))
                            {
                                selectedDisplay = left;
                                relativeMousePosition = Vec2.difference(pt, left.position);
                                break; //left  发现判断中断
                            }
                        }
                    }
                }
            }



            for (int i = gui.displayWall.seldeNexDevices.Count - 1; i >= 0; i--)
            {
                device_o = gui.displayWall.seldeNexDevices[i];
                if (device_o.getPhysicalBounds().containsPoint(new Model.Vec2(pt.x, pt.y), 0.0))
                {
                    selectedDisplay = device_o;
                    relativeMousePosition = Vec2.difference(pt, device_o.position); //device position
                    break;   //发行一个符合的直接中断退出。
                }
            }


            // Each press decides link mode afresh. It is on only when GetDeviceByPosition reports
            // a device here, and that device becomes the link source.
            Global.configDevMode = false;
            if (gui.displayWall.GetDeviceByPosition(pt.x, pt.y, ref device_o))
            {
                Global.configDevMode = true;
                Global.LinedFromDevId = device_o.Id;
            }
        }

        /// <summary>
        /// Stores the grab offset for the topmost monitor under the pointer without changing the
        /// selection.
        /// </summary>
        private void clickMonitor(object sender, MouseButtonEventArgs e)
        {
            double clientX, clientY;
            System.Windows.Point mousePos;
            mousePos = e.GetPosition((IInputElement)sender);
            clientX = mousePos.X;
            clientY = e.GetPosition((IInputElement)sender).Y;

            Model.Vec2 pt = this.clientToWorldCoordinates(clientX, clientY);
            for (int i = gui.displayWall.monitors.Count - 1; i >= 0; i--)
            {
                {
                    Model.Monitor monitor = gui.displayWall.monitors[i];
                    if (monitor.getPhysicalBounds().containsPoint(new Model.Vec2(pt.x, pt.y), 0.0))
                    {
                        relativeMousePosition = Vec2.difference(pt, monitor.position);
                        break;
                    }
                }
            }
        }

        // Limited that different devices mode change
        private bool LimitedDiffDevice_Mode(EnumDeviceMode curDeviceMode, EnumDeviceMode nextDeviceMode)
        {
            // Main to main is false. Main to slave is true only for the two GetCascade slave
            // modes. Slave to main is true only when the current mode is one of those two. Slave
            // to slave is always true. Every other case falls through to false.
            if (curDeviceMode == EnumDeviceMode.DeviceMode_MainDevice && nextDeviceMode == EnumDeviceMode.DeviceMode_MainDevice)
            {
                return false;
            }
            else if (curDeviceMode == EnumDeviceMode.DeviceMode_MainDevice && nextDeviceMode != EnumDeviceMode.DeviceMode_MainDevice)
            {
                // Slave source mode
                if (EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal == nextDeviceMode
                    || EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade == nextDeviceMode)
                {
                    return true;
                }
            }
            else if (curDeviceMode != EnumDeviceMode.DeviceMode_MainDevice && nextDeviceMode == EnumDeviceMode.DeviceMode_MainDevice)
            {
                // slave destination
                if (EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal == curDeviceMode
                    || EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade == curDeviceMode)
                {
                    return true;
                }
            }
            else if (curDeviceMode != EnumDeviceMode.DeviceMode_MainDevice && nextDeviceMode != EnumDeviceMode.DeviceMode_MainDevice)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Passing null clears the selection. Passing the already-selected element changes nothing.
        /// </summary>
        public void selectDeviceDisplay(VisualElement vDisplay)
        {
            if (selectedDisplay == vDisplay)
            {
                return;
            }
            selectedDisplay = vDisplay;
        }

        /// <summary>
        /// For example, a scale of 12 becomes 10, and 0.01 becomes 0.05.
        /// </summary>
        private void setScale(double scale)
        {
            scaleFactor = Math.Min(Math.Max(scale, 0.05), 10.0);
        }

        /// <summary>
        /// Each axis is clamped to -250000..250000 on its own.
        /// </summary>
        private void setCameraPosition(double x, double y)
        {
            cameraPosition.x = Math.Min(Math.Max(x, -250000), 250000);
            cameraPosition.y = Math.Min(Math.Max(y, -250000), 250000);
        }

        /// <summary>
        /// Centres the camera on the devices' bounds and fits them at 75% of the tighter axis
        /// ratio, capped at 1. For example, a 1000×600 canvas and 4000×1000 bounds give 0.75 ×
        /// min(0.25, 0.6) = 0.1875. Empty bounds leave the camera as it is and set the scale to
        /// 0.25.
        /// </summary>
        public void centreDevicesDisplayPanel()
        {
            double x, y, width, height;
            double fitScale;
            Model.Rectangle devicesBound = gui.displayWall.getDevicePhysicalBounds();
            Model.Vec2 centre = devicesBound.centre();
            width = devicesBound.width();
            height = devicesBound.height();

            if (width > 0 && height > 0)
            {
                this.setCameraPosition(centre.x, centre.y);
            }

            if (width > 0 && height > 0)
            {
                fitScale = 0.75 * Math.Min(
                    Model.gui.mainCanvas.ActualWidth / width,
                    Model.gui.mainCanvas.ActualHeight / height
                );
                this.setScale(fitScale < 1 ? fitScale : 1);
            }
            else
            {
                this.setScale(0.25);
            }
        }

        /// <summary>
        /// Same fit as centreDevicesDisplayPanel, but measured on the display wall's physical
        /// bounds rather than the devices' bounds.
        /// </summary>
        public void centreCamera()
        {
            double x, y, width, height;
            double fitScale;
            Model.Rectangle displaysBound = gui.displayWall.getPhysicalBounds();
            Model.Vec2 centre = displaysBound.centre();
            width = displaysBound.width();
            height = displaysBound.height();

            if (width > 0 && height > 0)
            {
                this.setCameraPosition(centre.x, centre.y);
            }

            if (width > 0 && height > 0)
            {
                fitScale = 0.75 * Math.Min(
                    Model.gui.mainCanvas.ActualWidth / width,
                    Model.gui.mainCanvas.ActualHeight / height
                );
                this.setScale(fitScale < 1 ? fitScale : 1);
            }
            else
            {
                this.setScale(0.25);
            }
        }

        /// <summary>
        /// Finds a left edge that centres a row of devCount devices, 1250 units each, within the
        /// current device bounds, and clamps it at 0. It then rebuilds the devices at that x and at
        /// the bounds' centre y. For example, bounds starting at x=0, 5000 wide, with 2 devices
        /// give ax = 1250. Stored positions still override this layout.
        /// </summary>
        public void moveDevicesToCenter()
        {
            double x, y, width, height;
            double fitScale;
            Model.Rectangle displaysBound = gui.displayWall.getDevicePhysicalBounds();
            Model.Vec2 centre = displaysBound.centre();
            width = displaysBound.width();
            height = displaysBound.height();

            int devCount = SeldeNexModel.m_devIpLists.Count;
            double minX = centre.x - width / 2;
            double ax = minX + (width - 1250 * devCount) / 2;
            if (ax < 0)
                ax = 0;

            double ay = centre.y;
            Model.gui.DevicesView_.InitDisplayDevice(ax, ay, height);
        }

        /// <summary>
        /// The transfrom of coordinates.
        /// transform the coordinates of physcial screen to logic cs.
        /// PReturn world coordinate of port(x, y).
        /// </summary>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// <returns></returns>
        private Vec2 clientToWorldCoordinates(System.Windows.Media.Visual vElement, double w, double h)
        {
            // Uses the visual's offset within its parent as the client point, then converts it
            // exactly as the point overload does.
            double width = 0;
            double height = 0;
            double physical_x = 0, physical_y = 0;
            width = Model.gui.mainCanvas.ActualWidth;
            height = Model.gui.mainCanvas.ActualHeight;
            Vector offset = VisualTreeHelper.GetOffset(Model.gui.main_canvas_outer); //获取控件相对屏幕左上角的(x,y) 偏移
            physical_x = offset.X;
            physical_y = offset.Y;
            System.Windows.Rect m_useRect = new System.Windows.Rect(physical_x, physical_y, width, height);

            Vector v = VisualTreeHelper.GetOffset(vElement);
            Vec2 pt_logic = utility.clientToWorld(new Vec2(v.X, v.Y), m_useRect, this.scaleFactor, this.cameraPosition);

            return pt_logic;
        }
        /// <summary>
        /// Builds the canvas rectangle from the outer container's offset and the main canvas size,
        /// then converts with the current scale and camera. The result depends on that state at
        /// call time, so the same client point maps elsewhere after a pan or zoom.
        /// </summary>
        private Vec2 clientToWorldCoordinates(double x, double y)
        {
            double width = 0;
            double height = 0;
            double physical_x = 0, physical_y = 0;
            width = Model.gui.mainCanvas.ActualWidth;
            height = Model.gui.mainCanvas.ActualHeight;
            Vector offset = VisualTreeHelper.GetOffset(Model.gui.main_canvas_outer); //获取控件相对屏幕左上角的(x,y) 偏移
            physical_x = offset.X;
            physical_y = offset.Y;
            System.Windows.Rect m_useRect = new System.Windows.Rect(physical_x, physical_y, width, height);


            Vec2 pt_logic = utility.clientToWorld(new Vec2(x, y), m_useRect, this.scaleFactor, this.cameraPosition);

            return pt_logic;
        }

        private void clearGuideLines()
        {
            // Redraws only when something was actually cleared, so a release with no guides costs
            // no redraw.
            if (this.horizontalGuides.Count != 0 || this.verticalGuides.Count != 0 || this.highlightMonitors.Count != 0)
            {
                this.horizontalGuides.Clear();
                this.verticalGuides.Clear();
                this.highlightMonitors.Clear();
                Model.gui.redrawCanvas();
            }
        }


        /// <summary>
        /// Integer division counts whole notches: 120 gives 1, -120 gives -1, 240 gives 2, and 60
        /// gives 0, which means no zoom.
        /// </summary>
        private double getMouseDelta(MouseWheelEventArgs mouse_event)
        {
            int delta = mouse_event.Delta;
            return delta / 120;
        }


        private void enableMonitorInfo(Model.Monitor monitor)
        {
            // A null monitor is ignored; otherwise its position fills the detail panel's text
            // boxes.
            if (monitor != null)
            {
                Model.gui.monitorDetail_.updateLocalPositionTextBox(monitor);
            }
        }
    }
}
