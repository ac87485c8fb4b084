/*
 * Keeps the wall's model as public lists of devices, displays, monitors and input windows. It
 * offers lookups by id and by point, hands out free ids, removes entries and merges bounds. Point
 * lookups scan a list in order and return the first hit, with 0 or false when nothing contains the
 * point. Device hit tests scan from the end, so later-added devices win. Some methods read and
 * edit gui.displayWall and update the GUI selection, so those steps act on the GUI's shared wall
 * rather than on this instance. Ids are found by scanning the current lists for the lowest unused
 * value, so each result holds only until the list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Resources;

using XSpliteS.ModelDatas;



namespace XSpliteS.Model
{
    #region 智能拼墙模型
    public class DisplayWall
    {
		const int LayoutVersion = 2;

        /// <summary>
        /// Devices in insertion order; the position hit tests walk this list backwards.
        /// </summary>
        public List<SeldeNexDevice> seldeNexDevices = new List<SeldeNexDevice>();

        /// <summary>
        /// Displays searched by getDisplayId and merged into getDisplayBounds.
        /// </summary>
        public List<Display> displays = new List<Display>();

        //该显示器主要用来获取历史显示器的布局的一个软件诊断
        public List<Monitor> monitors_history = new List<Monitor>();

        /// <summary>
        /// Live monitors; each carries the devId of its owning device and a visibility flag that
        /// the bounds methods filter on.
        /// </summary>
        public List<Monitor> monitors = new List<Monitor>();        

        /// <summary>
        /// Input windows; each is keyed by a WinId that is unique within this list and tagged with
        /// the devId it belongs to.
        /// </summary>
        public List<Input> inputs = new List<Input>();



        /// <summary>
        /// Stores each device's current position under its Id through the VisualElementPosManager
        /// singleton, so a device saved twice keeps only its latest position.
        /// </summary>
        public void SaveDevicePos()
        {

            for (int i = 0; i < seldeNexDevices.Count; i++)
            {

                SeldeNexDevice sm = seldeNexDevices[i];

                //将其位置信息存档
                VisualElementPosManager.GetInst().SavePos(sm.Id, sm.position);
            }
        }

        /// <summary>
        /// Returns true on the first device whose Id matches. On a miss, dev is left holding the
        /// last device scanned, or is unchanged when the list is empty, so callers must check the
        /// return value before using dev.
        /// </summary>
        public bool GetSeldeNexDevById(uint devId, ref SeldeNexDevice dev)
        {
            for (int i = 0; i < seldeNexDevices.Count; i++)
            {
                dev = seldeNexDevices[i];

                if (dev.Id == devId)
                {

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first input window tagged with devId, or null when none is.
        /// </summary>
        public Input GetInputByDevId(uint devId)
        {

            Input cur = null;
            for (int i = 0; i < inputs.Count; i++)
            {

                if (inputs[i].devId == devId)
                {
                    return inputs[i];
                }
            }



            return cur;
        }

        /// <summary>
        /// True when any monitor of devId contains the point; monitors of other devices are ignored
        /// even if they overlap it.
        /// </summary>
        public bool InMonitorsWallRect(uint devId, double x, double y)
        {

            int count = monitors.Count;
            Vec2 vec2 = new Vec2(x, y);
            for (int i = 0; i < count; i++)
            {
                Monitor m = monitors[i];
                if (devId == m.devId)
                {
                    if (m.containsPoint(vec2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// The return value tells callers whether there was anything to clear.
        /// </summary>
        public bool removeAllInputWindow()
        {
            if (inputs.Count > 0)
            {
                inputs.Clear();
                return true;
            }

            return false;

        }
        /// <summary>
        /// Removes only the first input whose WinId matches; devId takes no part in the match.
        /// After the loop, i is the removed index, or total when nothing matched.
        /// </summary>
        public void removeInputById(uint devId, uint WinId)
        {
            int total = inputs.Count;
            int i = 0;

            for (i = 0; i < total; i++)
            {

                Input ip = inputs[i];
                if (WinId == ip.WinId)
                {

                    inputs.RemoveAt(i);
                    ip.detachFromDevice();
                    break;
                }


            }


            // Selection is re-pointed via gui.displayWall, so this assumes this instance is the
            // GUI's wall. With no inputs left, the selection is cleared and the detail panel is
            // reset to a zero position and size.
            if (gui.displayWall.inputs.Count == 0)
            {
                gui.selectInput(null);
                Vec2 p = new Vec2();
                Double width = 0;
                Double height = 0;
                gui.gui_.InputSourceDetail_var.updateWinIdDetail(p, width, height);
            }
            else
            {
                // Selects the window that slid into the removed slot, or the new last one.
                // Example: with 3 inputs, removing index 1 selects the new index 1; removing index
                // 2 gives Math.Min(2, 1) = 1, the new last.
                gui.selectInput(gui.displayWall.inputs[Math.Min(i, gui.displayWall.inputs.Count - 1)]);
                gui.gui_.InputSourceDetail_var.updateWinIdDetail(gui.selectedInput.position, gui.selectedInput.width, gui.selectedInput.height);
            }

        }


        public int getMonitorCount()
        {
            return monitors.Count;
        }


        public bool isMonitorModify()
        {

            bool blRet = false;

            Monitor lastMonitor;
            Monitor curMonitor;
            for (int i = 0; i < monitors_history.Count; i++)
            {
                lastMonitor = monitors_history[i];

                for (int k = 0; k < monitors.Count; k++)
                {
                    curMonitor = monitors[k];
                    if (lastMonitor.Id == curMonitor.Id)
                    {

                    }
                }
            }






            return blRet;


        }

        /// <summary>
        /// 将历史的显示器状态串起来
        /// </summary>
        /// <param name="monitor"></param>
        public void addMonitor_history(Monitor monitor)
        {

            monitors_history.Add(monitor);
        }


        //将所有的显示器
        public void addMonitor(Monitor monitor)
        {
            // An Id of 0 means unassigned, so the monitor gets the lowest free id before it is
            // added.
            if (monitor.Id == 0)
            {
                monitor.Id = getMonitorUniqueId();
            }
            monitors.Add(monitor);
            monitor.Dump();
        }
        /// <summary>
        /// Replaces the list with a new one, so any reference held to the old list sees it emptied
        /// and no longer tracks later additions.
        /// </summary>
        public void removeMonitorAll()
        {
            if (monitors != null)
            {
                monitors.Clear();
                monitors = null;
                GC.Collect();
                monitors = new List<Monitor>();
            }

        }

        /// <summary>
        /// Matches by reference and removes only the first hit, making it invisible before it
        /// leaves the list.
        /// </summary>
        public void removeMonitor(Monitor monitor)
        {

            if (monitor != null)
            {
                GetDeviceVisualOutputCount(monitor.devId);
                for (int i = 0; i < monitors.Count; i++)
                {
                    if (monitors[i] == monitor)
                    {
                        monitors[i].SetInvisible();
                        monitors.RemoveAt(i);

                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Counts only visible monitors belonging to devId; hidden ones are skipped.
        /// </summary>
        public int GetDeviceVisualOutputCount(uint devId)
        {
            int count = 0;
            // NOTE: The following can be an O(n) linear search operation (in contrast to fetching monitors by id).            
            foreach (Monitor monitor in monitors)
            {
                if (monitor.devId == devId)
                {
                    if (monitor.IsVisual())
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Returns the smallest id from 1 upward that no monitor uses. Example: with Ids {1, 2, 4},
        /// it tries 1 and 2, then returns 3. Each try rescans the list.
        /// </summary>
        private uint getMonitorUniqueId()
        {

            uint id = 1;

            while (true)
            {
                bool done = true;

                for (int i = 0; i < monitors.Count; i++)
                {
                    if (monitors[i].Id == id)
                    {
                        done = false;
                        break;
                    }
                }

                if (done)
                {
                    break;
                }

                id++;
            }

            return id;
        }


        //首先这个接口提示,需要清理3个链表的资料

        //1.清理inputWindow的信息
        // 如果 是
        // 2. 2 一从一 不清理 devId = 0 当这个节点被清理掉以后 就不显示了 本来就不显示了
        // 3. local to local 不清理 devId = 本机的id 当这个节点被清理掉以后_ 这个本机 上面再开的窗口是会释放掉的
        //  transfer 上层透传的时候 这个devId = 本机 当这个节点被清理掉以后， 自身持有的窗口被释放
        //  transfer 上层不透限的时候， devId = 其上级Id 
        //		但是这个本机节点实际只显示了 非渲染节点的窗口，如果清理掉 inputWindow  连非渲染节点的窗口显示都没有了。
        //  
        //4. 非渲染节点 
        //local to transfer 不清理  渲染节点的窗口只显示了渲染的节点的窗口，  如果清理掉inputwindow 连渲染节点的窗口显示都没有了

        //这一步只是为了让windows radio 界面显示得对，gui保有的Win表也整理下。
        public void DeleteWinListById(uint devId, EnumDeviceMode DeviceMode)
        {
            // 通过sdk 获取现有集群列表
            uint devIdChildren = 0;
            // The linked device list is fetched before the mode check, so the SDK is queried even
            // in the no-cascade case.
            List<uint> lstDevId = new List<uint>();
            SeldeNexSDK.GetInst().GetLinedDevicesList(devId, ref lstDevId);

            // Without cascade, no other device's windows are cleared.
            if (EnumDeviceMode.DeviceMode_NoCascade == DeviceMode)
            {
                return;
            }

            // Index 0 is skipped, so the windows of the device itself are kept and only the other
            // listed devices are cleared. Any mode not tested here also clears nothing.
            if (EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade == DeviceMode)
            {
                for (int i = 1; i < lstDevId.Count; i++)//不会清理自身的窗口

                {
                    devIdChildren = lstDevId[i];
                    DeleteWinListById(devIdChildren);
                }
                return;
            }

            // Same clearing as the transfer-cascade branch: every listed device after index 0.
            if (EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal == DeviceMode)
            {
                for (int i = 1; i < lstDevId.Count; i++)//不会清理自身的窗口

                {
                    devIdChildren = lstDevId[i];
                    
                    DeleteWinListById(devIdChildren);
                }
                return;
            }
        }
		//这一步是为了让显示的时候不要显示残留的窗口
		public void DeleteWinListById(uint devId)
        {
		
			//交互界面残留清理
            while(true)
            {
                // After each removal the scan restarts from index 0, because RemoveAt shifts later
                // items. The loop ends on a pass that removes nothing, so all of the device's
                // windows go, and it acts on gui.displayWall's list.
                bool removed = false;
                for (int i = 0; i < gui.displayWall.inputs.Count; i++)
                {

                    if (gui.displayWall.inputs[i].devId == devId)
                    {
                        gui.displayWall.inputs.RemoveAt(i);
                        removed = true;
                        break;

                    }
                }

                if (!removed)
                {
                    break;
                }

            }

        }






        /// <summary>
        /// Returns the first WinId at or above devId that no input uses. Example: devId 5 with
        /// WinIds {5, 6} in use returns 7. The default start is 1.
        /// </summary>
        public uint GetWinUniqueId(uint devId = 1)
        {
            uint id = devId;
            while (true)
            {
                bool done = true;


                for (int i = 0; i < inputs.Count; i++)
                {
                    if (inputs[i].WinId == id)
                    {
                        done = false;
                        break;
                    }
                }

                if (done)
                {

                    break;
                }

                id++;
            }

            return id;
        }


        public Rectangle getPhysicalBoundsById(uint devId)
        {

            // Without monitors the result is the zero rectangle. With monitors but none visible
            // for devId, the empty rectangle is returned unchanged instead.
            if (monitors.Count == 0)
            {
                return Rectangle.createZero();
            }

            Rectangle bounds = Rectangle.createEmpty();

            // NOTE: The following can be an O(n) linear search operation (in contrast to fetching monitors by id).            

            int length = monitors.Count;
            for (int i = 0; i < length; i++)
            {
                Monitor m = monitors[i];
                // Only visible monitors of the requested device widen the bounds.
                if (m.IsVisual())
                {

                    if (m.devId == devId)
                    {
                        bounds.union(monitors[i].getPhysicalBounds());
                    }

                }

            }

            return bounds;
        }

        //获取设备ID通过物理坐标 

        public uint getSeldeNexDeviceId(double x, double y)
        {
            // 0 is the no-hit value. The first device whose physical bounds contain the point
            // wins, so overlaps resolve by list order.
            uint devId = 0;
            Vec2 v = new Vec2(x, y);
            for (int i = 0; i < seldeNexDevices.Count; i++)
            {

                SeldeNexDevice ski = seldeNexDevices[i];
                bool state = ski.getPhysicalBounds().containsPoint(v);
                if (state)
                {
                    devId = ski.Id;
                    break;
                }

            }

            return devId;
        }


        public uint getDisplayId(double x, double y)
        {
            // Returns the Id of the first display containing the point, or 0.
            uint devId = 0;
            Vec2 v = new Vec2(x, y);
            for (int i = 0; i < displays.Count; i++)
            {

                Display dp = displays[i];
                bool state = dp.getPhysicalBounds().containsPoint(v);
                if (state)
                {
                    devId = dp.Id;
                    break;
                }

            }

            return devId;
        }

        public uint getDeviceId(double x, double y)
        {
            // Returns the owning devId of the first monitor containing the point, not the
            // monitor's own Id. Visibility is not checked here.
            uint devId = 0;
            Vec2 v = new Vec2(x, y);
            for (int i = 0; i < monitors.Count; i++)
            {

                Monitor m = monitors[i];
                bool state = m.getPhysicalBounds().containsPoint(v);
                if (state)
                {
                    devId = m.devId;
                    break;
                }

            }

            return devId;
        }

        public Rectangle getDisplayBounds()
        {
            // The emptiness check looks only at devices, so displays alone still yield the zero
            // rectangle.
            if (seldeNexDevices.Count == 0)
            {
                return Rectangle.createZero();
            }

            Rectangle bounds = Rectangle.createEmpty();

            // The result is the union of every display's bounds and every device's bounds.
            for (int i = 0; i < displays.Count; i++)
            {
                bounds.union(displays[i].getPhysicalBounds());
            }
            for (int i = 0; i < seldeNexDevices.Count; i++)
            {
                bounds.union(seldeNexDevices[i].getPhysicalBounds());
            }

            return bounds;
        }
        /// <summary>
        /// Same as the device part of getDisplayBounds but uses each device's whole bounds.
        /// </summary>
        public Rectangle getDevicePhysicalBounds()
        {
            if (seldeNexDevices.Count == 0)
            {
                return Rectangle.createZero();
            }

            Rectangle bounds = Rectangle.createEmpty();


            // NOTE: The following can be an O(n) linear search operation (in contrast to fetching monitors by id).            

            for (int i = 0; i < seldeNexDevices.Count; i++)
            {
                bounds.union(seldeNexDevices[i].getWholePhysicalBounds());
            }

            return bounds;
        }

        public Rectangle getPhysicalBounds()
        {


            if (monitors.Count == 0)
            {
                return Rectangle.createZero();
            }

            // An empty start takes in the visible monitors alone; with none visible the result
            // is zero, as with no monitors.
            Rectangle bounds = Rectangle.createEmpty();


            // NOTE: The following can be an O(n) linear search operation (in contrast to fetching monitors by id).            

            for (int i = 0; i < monitors.Count; i++)
            {
                if (monitors[i].IsVisual())
                {

                    bounds.union(monitors[i].getPhysicalBounds());
                }
            }
            // Turns an empty union into zero, so callers never receive the empty rectangle from
            // this method.
            return bounds.isEmpty() ? Rectangle.createZero() : bounds;
        }

        ////目前的实现有问题，没有History
        private DisplayWall loadState(int element)
        {

            DisplayWall state = new DisplayWall();
            return state;
        }

        public bool GetDeviceBodyByPosition(double worldCoordsX, double worldCoordsY, ref SeldeNexDevice dev)
        {


            // Scans from the last device, so the most recently added device containing the point
            // is returned. The count comes from this instance while items are read from
            // gui.displayWall.
            for (int i = seldeNexDevices.Count - 1; i >= 0; i--)
            {
                SeldeNexDevice o = gui.displayWall.seldeNexDevices[i];
                if (o.IsInMonitorBodyRectangle(worldCoordsX, worldCoordsY))
                {

                    dev = o;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Same backward scan as GetDeviceBodyByPosition, but tests the main attach rectangle
        /// instead of the body.
        /// </summary>
        public bool GetDeviceByPosition(double worldCoordsX, double worldCoordsY, ref SeldeNexDevice dev)
        {


            for (int i = seldeNexDevices.Count - 1; i >= 0; i--)
            {
                SeldeNexDevice o = gui.displayWall.seldeNexDevices[i];
                if (o.IsInMonitorMainAttachRectangle(worldCoordsX, worldCoordsY))
                {

                    dev = o;
                    return true;
                }
            }
            return false;
        }
        //设置角度
        public void AdjustMonitorAngle()
        {
            int count = seldeNexDevices.Count;
            for (int index = 0; index < count; index++)
            {
                                                  
                for (int i = 0; i < seldeNexDevices[index].subDisplay.Length; i++)
                {
                    
                }

            }
        }


    }
    #endregion

}
