using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using XSpliteS.Commun;

namespace XSpliteS.Model
{
    /*
     * 拼接器设备协议 (splicer device protocol, also in shared/PROTOCOL.md and stubs/SplicerStandIn)
     *
     * TCP, one connection per device at RENTAREN_DEVICE_IP.Ip:Port (Data/dev_list.xml).
     * Request "<cmd[,arg]*>"; reply "<cmd,ok,...>" with at least 3 fields (a set answers
     * "<cmd,ok,0>") or "<cmd,err,code>" (1 bad arguments, 2 unknown command, 3 out of range or empty
     * slot). A list reply repeats "<cmd,ok,count,...>" once per row; an empty list is "<cmd,ok,0>".
     * Reals use '.', text is UTF-8, fields never hold ',' '<' '>'. One reply per request.
     *
     *   <gver>                      <gver,ok,TEXT>
     *   <gstat>                     <gstat,ok,N>              N: DEVICE_STATUS bits
     *   <gmode> / <smode,M>         <gmode,ok,M> / <smode,ok,0>  M: (int)EnumDeviceMode 0..4
     *   <gres> / <sres,hact,vact,htot,vtot,hfp,vfp,hsync,vsync,hpol,vpol,rate>
     *                               <gres,ok,same 11 fields> / <sres,ok,0>
     *   <gin>                       <gin,ok,valid,resH,resV,type>
     *   <gout,ch>                   <gout,ok,ch,valid,h_start,v_start,h_size,v_size,p_hpos_f,p_vpos_f,
     *                                pix_hsize,pix_vsize,mirror,rotation,disp,bzL,bzT,bzR,bzB>
     *   <sout,ch,valid,h_start,v_start,h_size,v_size,p_hpos_f,p_vpos_f,pix_hsize,pix_vsize,mirror,rotation>
     *                               <sout,ok,0>
     *   <sframe,ch,left,top,right,bottom>   <sframe,ok,0>       bezels in mm
     *   <sdisp,mask>                <sdisp,ok,0>              bit ch-1 set = HDMI, clear = DVI
     *   <swin,winId,srcId,full,hs,vs,he,ve,pixh,pixv,R1,R2,R3,R4>   <swin,ok,0>  open or replace;
     *                               Rk = one SMART_ROTE_PARAMETERS, its fields joined by ':'
     *   <cwin,winId>                <cwin,ok,0>               winId 0: every window
     *   <gwin>                      <gwin,ok,count,winId,srcId,full,hs,vs,he,ve,pixh,pixv> per window
     *   <ssave,id> / <scall,id>     <ssave,ok,0> / <scall,ok,0> or <scall,err,3>
     *   <gip> / <sip,ip,gateway,mask,mac,port>   <gip,ok,ip,gateway,mask,mac,port> / <sip,ok,0>
     *                               mac: hex pairs joined by '-'
     *   <sedid,len,HEX>             <sedid,ok,0>; err 1 when HEX is not 2*len digits
     * Firmware loader: see ActiveTaskThread and UpdateFirmwareProxy.
     */

    /// <summary>
    /// 拼接器设备接口: one link per device, the devices' last known state (modes, resolutions,
    /// inputs, outputs, windows) and the commands that change it. A device without a live link
    /// answers false at once.
    /// </summary>
    public class SeldeNexSDK
    {
        private const int CMD_TIMEOUT_MS = 2000;
        private const int CONNECT_TIMEOUT_MS = 1000;
        private const int OUTPUT_COUNT = 4;

        private static SeldeNexSDK m_inst = null;
        private static readonly object m_instLock = new object();

        public List<SMART_INPUT_CHANNEL> m_smartInputChannelList = new List<SMART_INPUT_CHANNEL>();
        public List<SMART_LED_OUTPUTCHANNEL> m_smartOutputChannel = new List<SMART_LED_OUTPUTCHANNEL>();
        public List<SMART_WINCONTEXT> m_smartWindowList = new List<SMART_WINCONTEXT>();
        public Dictionary<uint, SMART_RESOLUTIONEX> m_devResolution = new Dictionary<uint, SMART_RESOLUTIONEX>();

        private Dictionary<uint, EnumDeviceMode> m_devModes = new Dictionary<uint, EnumDeviceMode>();
        private Dictionary<uint, ActiveTaskThread> m_links = new Dictionary<uint, ActiveTaskThread>();
        private readonly object m_cacheLock = new object();

        private SeldeNexSDK()
        {
        }

        public static SeldeNexSDK GetInst()
        {
            lock (m_instLock)
            {
                if (m_inst == null)
                {
                    m_inst = new SeldeNexSDK();
                }
                return m_inst;
            }
        }

        #region 协议
        private static string Num(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static double ToDouble(string text)
        {
            double value = 0;
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        private static int ToInt(string text)
        {
            int value = 0;
            int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        private static uint ToUInt(string text)
        {
            uint value = 0;
            uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// The records of a reply, each split into its fields.
        /// </summary>
        private static List<string[]> Records(string reply)
        {
            List<string[]> list = new List<string[]>();
            foreach (string part in reply.Split('>'))
            {
                int start = part.IndexOf('<');
                if (start >= 0)
                {
                    list.Add(part.Substring(start + 1).Split(','));
                }
            }
            return list;
        }

        /// <summary>
        /// Replaces the list's entry that matches, or adds value when none does.
        /// </summary>
        private static void Replace<T>(List<T> list, Predicate<T> match, T value)
        {
            int index = list.FindIndex(match);
            if (index >= 0)
            {
                list[index] = value;
            }
            else
            {
                list.Add(value);
            }
        }

        private ActiveTaskThread GetLink(uint devId)
        {
            lock (m_links)
            {
                ActiveTaskThread link;
                return m_links.TryGetValue(devId, out link) ? link : null;
            }
        }

        private ActiveTaskThread LiveLink(uint devId)
        {
            ActiveTaskThread link = GetLink(devId);
            return (link != null && link.IsConnected()) ? link : null;
        }

        /// <summary>
        /// Sends "&lt;cmd,args...&gt;" to the device; the reply's records when it says ok.
        /// </summary>
        private List<string[]> Command(uint devId, string cmd, params object[] args)
        {
            string reply = "";
            return Command(devId, cmd, ref reply, args);
        }

        /// <summary>
        /// As Command; reply holds the text that came back, whatever it says.
        /// </summary>
        private List<string[]> Command(uint devId, string cmd, ref string reply, params object[] args)
        {
            ActiveTaskThread link = LiveLink(devId);
            if (link == null)
            {
                return null;
            }
            StringBuilder request = new StringBuilder("<" + cmd);
            foreach (object arg in args)
            {
                request.Append(',');
                request.Append(arg is double ? Num((double)arg) : Convert.ToString(arg, CultureInfo.InvariantCulture));
            }
            request.Append('>');
            lock (link.SyncRoot)
            {
                if (!link.SendDataCmdXY(cmd, request.ToString(), ref reply, CMD_TIMEOUT_MS))
                {
                    return null;
                }
                List<string[]> records = Records(reply);
                if (records.Count == 0 || records[0].Length < 3 || records[0][1] != "ok")
                {
                    return null;
                }
                // a list reply: one record per row
                int rows = ToInt(records[0][2]);
                if (cmd == "gwin" && rows > records.Count)
                {
                    StringBuilder text = new StringBuilder(reply);
                    if (!link.RecvReply(text, rows, CMD_TIMEOUT_MS))
                    {
                        return null;
                    }
                    records = Records(text.ToString());
                }
                return records;
            }
        }
        #endregion

        #region 连接
        /// <summary>
        /// Opens every device of SeldeNexModel's list, then reads their status into
        /// Global.devsStatus_isNormal; true when every device connected.
        /// </summary>
        public bool SeldeNex_Connection()
        {
            bool allConnected = true;
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                ActiveTaskThread link;
                lock (m_links)
                {
                    if (!m_links.TryGetValue(dev.Id, out link))
                    {
                        link = new ActiveTaskThread();
                        link.Probe = ProbeInput;
                        m_links[dev.Id] = link;
                    }
                }
                int port = 0;
                int.TryParse(dev.Port, out port);
                link.SetAddr(dev.Id, dev.Ip, port);
                if (!link.MakeConnection(CONNECT_TIMEOUT_MS))
                {
                    allConnected = false;
                }
            }
            Global.devsStatus_isNormal = SeldeNexModel.GetInst().GetDeviceStatus();
            return allConnected;
        }

        public void SeldeNex_CloseConnection()
        {
            List<ActiveTaskThread> links;
            lock (m_links)
            {
                links = new List<ActiveTaskThread>(m_links.Values);
            }
            foreach (ActiveTaskThread link in links)
            {
                link.StopTask();
            }
        }

        public void SeldeNex_CloseConnection(uint devId)
        {
            ActiveTaskThread link = GetLink(devId);
            if (link != null)
            {
                link.StopTask();
            }
        }

        public void SeldeNex_CloseConnectionById(uint devId)
        {
            SeldeNex_CloseConnection(devId);
        }

        /// <summary>
        /// Watches every connected device: keep-alive reports to GUI.DeviceStatusProcessEvent.
        /// </summary>
        public void SENDKeepAlive()
        {
            KeepAliveDevices(GUI.DeviceStatusProcessEvent);
        }

        /// <summary>
        /// Registers each connected device's link with DevicesKeepAliveTool, reporting to handler,
        /// with the [AutoConnect] reconnect policy, enables the heartbeat and starts the links.
        /// </summary>
        public void KeepAliveDevices(DeviceStatusEventHandler handler)
        {
            DevicesKeepAliveTool tool = DevicesKeepAliveTool.GetInst();
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                ActiveTaskThread link = LiveLink(dev.Id);
                if (link != null)
                {
                    link.SetTimeOut_Reconnect_InternalTime(Global.bEnableAutoConnect ? Global.time_interval : 0, Global.try_to_time);
                    tool.AddActiveTask(link, handler);
                }
            }
            tool.EnableHeartbeat(true);
            tool.StartTask();
        }

        /// <summary>
        /// The keep-alive probe: reads the device's input; signalChanged when it differs from
        /// the cached one (which it replaces).
        /// </summary>
        private bool ProbeInput(ActiveTaskThread link, ref bool signalChanged)
        {
            SMART_INPUT_CHANNEL old = new SMART_INPUT_CHANNEL();
            bool had = FindInput(link.DevId, ref old);
            SMART_INPUT_CHANNEL now = new SMART_INPUT_CHANNEL();
            if (!ReadInput(link.DevId, ref now))
            {
                return false;
            }
            signalChanged = !had || old.bValid != now.bValid || old.resH != now.resH || old.resV != now.resV || old.type != now.type;
            return true;
        }

        /// <summary>
        /// Forgets the devices' outputs, windows, inputs and resolutions (not their modes).
        /// </summary>
        public void SeldeNex_ResetAllDevices()
        {
            lock (m_cacheLock)
            {
                m_smartOutputChannel.Clear();
                m_smartWindowList.Clear();
                m_smartInputChannelList.Clear();
                m_devResolution.Clear();
            }
        }

        /// <summary>
        /// Reads every device back: mode, resolution, input, outputs and windows. True only when
        /// every device answered.
        /// </summary>
        public bool SeldeNex_AllDevicesRealDataAsync()
        {
            bool all = true;
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                EnumDeviceMode mode = EnumDeviceMode.DeviceMode_Unknown;
                if (SeldeNex_QueryDeviceMode(dev.Id, ref mode))
                {
                    dev.deviceMode = (int)mode;
                }
                else
                {
                    all = false;
                }
            }
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                all &= ReadDevice(dev.Id);
            }
            return all;
        }

        /// <summary>
        /// Reads one device's resolution, input, outputs and windows into the caches.
        /// </summary>
        private bool ReadDevice(uint devId)
        {
            SMART_RESOLUTIONEX res = new SMART_RESOLUTIONEX();
            SMART_INPUT_CHANNEL input = new SMART_INPUT_CHANNEL();
            bool ok = SeldeNex_ReadResolution(devId, ref res);
            ok &= ReadInput(devId, ref input);
            ok &= ReadOutputs(devId);
            ok &= ReadWindows(devId);
            return ok;
        }

        public void SeldeNex_AllInputList()
        {
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                SMART_INPUT_CHANNEL input = new SMART_INPUT_CHANNEL();
                ReadInput(dev.Id, ref input);
            }
        }
        #endregion

        #region 输入
        private bool FindInput(uint devId, ref SMART_INPUT_CHANNEL input)
        {
            lock (m_cacheLock)
            {
                foreach (SMART_INPUT_CHANNEL one in m_smartInputChannelList)
                {
                    if (one.devId == devId)
                    {
                        input = one;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool ReadInput(uint devId, ref SMART_INPUT_CHANNEL input)
        {
            List<string[]> reply = Command(devId, "gin");
            if (reply == null || reply[0].Length < 6)
            {
                return false;
            }
            string[] f = reply[0];
            input.devId = devId;
            input.bValid = f[2] == "1";
            input.resH = ToUInt(f[3]);
            input.resV = ToUInt(f[4]);
            input.type = f[5];
            lock (m_cacheLock)
            {
                Replace(m_smartInputChannelList, x => x.devId == devId, input);
            }
            return true;
        }

        public bool SeldeNex_GetInputChannelRes(uint devId, ref uint resH, ref uint resV)
        {
            SMART_INPUT_CHANNEL input = new SMART_INPUT_CHANNEL();
            if (!ReadInput(devId, ref input))
            {
                return false;
            }
            resH = input.resH;
            resV = input.resV;
            return true;
        }
        #endregion

        #region 模式与级联
        public EnumDeviceMode GetDeviceMode(uint devId)
        {
            EnumDeviceMode mode = EnumDeviceMode.DeviceMode_Unknown;
            GetDeviceMode(devId, ref mode);
            return mode;
        }

        public bool GetDeviceMode(uint devId, ref EnumDeviceMode mode)
        {
            lock (m_cacheLock)
            {
                EnumDeviceMode cached;
                if (m_devModes.TryGetValue(devId, out cached))
                {
                    mode = cached;
                    return true;
                }
            }
            return false;
        }

        public void UpdateDeviceMode(uint devId, EnumDeviceMode mode)
        {
            lock (m_cacheLock)
            {
                m_devModes[devId] = mode;
            }
        }

        public bool SeldeNex_QueryDeviceMode(uint devId, ref EnumDeviceMode mode)
        {
            List<string[]> reply = Command(devId, "gmode");
            if (reply == null)
            {
                return false;
            }
            mode = (EnumDeviceMode)ToInt(reply[0][2]);
            UpdateDeviceMode(devId, mode);
            return true;
        }

        public void SeldeNex_QueryAllDeviceMode()
        {
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                EnumDeviceMode mode = EnumDeviceMode.DeviceMode_Unknown;
                SeldeNex_QueryDeviceMode(dev.Id, ref mode);
            }
        }

        public bool SeldeNex_SetDeviceMode(uint devId, EnumDeviceMode mode)
        {
            if (mode == EnumDeviceMode.DeviceMode_Unknown || Command(devId, "smode", (int)mode) == null)
            {
                return false;
            }
            UpdateDeviceMode(devId, mode);
            return true;
        }

        /// <summary>
        /// The mode of the head of the cascade that devId belongs to.
        /// </summary>
        public bool getDeviceCascadeMode(uint devId, ref EnumDeviceMode mode)
        {
            List<uint> list = new List<uint>();
            return GetLinedDevicesList(devId, ref list) && GetDeviceMode(list[0], ref mode);
        }

        /// <summary>
        /// The cascade that devId belongs to, its head first; [devId] for a device without links.
        /// </summary>
        public bool GetLinedDevicesList(uint devId, ref List<uint> list)
        {
            list.Clear();
            SeldeNexModel model = SeldeNexModel.GetInst();
            RENTAREN_DEVICE_IP dev = null;
            if (!model.GetDeviceIP(devId, ref dev))
            {
                return false;
            }
            uint head = devId;
            uint pre = 0;
            List<uint> seen = new List<uint>() { devId };
            while (model.GetPreLinkedDevId(head, ref pre) && !seen.Contains(pre))
            {
                seen.Add(pre);
                head = pre;
            }
            uint next = head;
            list.Add(head);
            while (model.GetNextLinkedDevId(next, ref next) && !list.Contains(next))
            {
                list.Add(next);
            }
            return true;
        }

        private uint CascadeHead(uint devId)
        {
            List<uint> list = new List<uint>();
            return GetLinedDevicesList(devId, ref list) ? list[0] : devId;
        }
        #endregion

        #region 状态 版本 IP EDID
        public bool SeldeNex_QueryDeviceStatus(uint devId, ref DEVICE_STATUS status)
        {
            string text = "";
            List<string[]> reply = Command(devId, "gstat", ref text);
            if (reply == null)
            {
                // a device left in its chip loader answers no request: it sends 'C' for the image
                if (text.StartsWith("C"))
                {
                    status = DEVICE_STATUS.DEVICE_STATUS_CHIP_UPDATING;
                    return true;
                }
                return false;
            }
            status = (DEVICE_STATUS)ToInt(reply[0][2]);
            return true;
        }

        public bool SmartKeke_getSoftwareVersion(uint devId, out string version)
        {
            version = "";
            List<string[]> reply = Command(devId, "gver");
            if (reply == null)
            {
                return false;
            }
            version = reply[0][2];
            return true;
        }

        public bool SeldeNex_getIPAddr(uint devId, ref SeldeNexIP param)
        {
            List<string[]> reply = Command(devId, "gip");
            if (reply == null || reply[0].Length < 7)
            {
                return false;
            }
            string[] f = reply[0];
            param.IP = f[2];
            param.gateway = f[3];
            param.mask = f[4];
            param.MAC = f[5];
            param.port = f[6];
            return true;
        }

        /// <summary>
        /// param.mac comes as decimal pairs joined by '-' and goes to the device as hex pairs.
        /// </summary>
        public bool SeldeNex_SetIPAddr(uint devId, SeldeNexIP param)
        {
            string[] parts = param.mac.Split('-');
            string[] hex = new string[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                hex[i] = ToInt(parts[i].Trim()).ToString("X2");
            }
            return Command(devId, "sip", param.ip, param.gateway, param.mask, string.Join("-", hex), param.port) != null;
        }

        public bool SeldeNex_setEditData(uint devId, byte[] data, int len)
        {
            if (data == null || len < 0 || len > data.Length)
            {
                return false;
            }
            return Command(devId, "sedid", len, BitConverter.ToString(data, 0, len).Replace("-", "")) != null;
        }
        #endregion

        #region 分辨率
        public bool GetDeviceResolution(uint devId, ref SMART_RESOLUTIONEX res)
        {
            lock (m_cacheLock)
            {
                SMART_RESOLUTIONEX cached;
                if (m_devResolution.TryGetValue(devId, out cached))
                {
                    res = cached;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the device for its timing (into res and the cache); offline, res gets the cache
        /// and the result is false.
        /// </summary>
        public bool SeldeNex_ReadResolution(uint devId, ref SMART_RESOLUTIONEX res)
        {
            List<string[]> reply = Command(devId, "gres");
            if (reply == null || reply[0].Length < 13)
            {
                GetDeviceResolution(devId, ref res);
                return false;
            }
            string[] f = reply[0];
            res.act_hsize = ToInt(f[2]);
            res.act_vsize = ToInt(f[3]);
            res.total_hsize = ToInt(f[4]);
            res.total_vsize = ToInt(f[5]);
            res.h_frontporch = ToInt(f[6]);
            res.v_frontporch = ToInt(f[7]);
            res.hsync_width = ToInt(f[8]);
            res.vsync_width = ToInt(f[9]);
            res.h_polarity = ToInt(f[10]);
            res.v_polarity = ToInt(f[11]);
            res.refresh_rate = ToInt(f[12]);
            lock (m_cacheLock)
            {
                m_devResolution[devId] = res;
            }
            return true;
        }

        public bool SeldeNex_SetResolution(uint devId, SMART_RESOLUTIONEX res)
        {
            if (Command(devId, "sres", res.act_hsize, res.act_vsize, res.total_hsize, res.total_vsize, res.h_frontporch, res.v_frontporch,
                res.hsync_width, res.vsync_width, res.h_polarity, res.v_polarity, res.refresh_rate) == null)
            {
                return false;
            }
            lock (m_cacheLock)
            {
                m_devResolution[devId] = res;
            }
            return true;
        }

        /// <summary>
        /// Sets the timing on every device; true only when all accept.
        /// </summary>
        public bool SeldeNex_SetAllDevicesResolution(ResolutionFile.PIXEL_INFO pixel)
        {
            SMART_RESOLUTIONEX res = pixel.ToResolution();
            bool all = true;
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                all &= SeldeNex_SetResolution(dev.Id, res);
            }
            return all;
        }

        /// <summary>
        /// Sets the timing on every device and reads each back before returning.
        /// </summary>
        public bool SeldeNex_AllDevicesSetSSETRealDataAsync(ResolutionFile.PIXEL_INFO pixel)
        {
            bool all = SeldeNex_SetAllDevicesResolution(pixel);
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                SMART_RESOLUTIONEX res = new SMART_RESOLUTIONEX();
                all &= SeldeNex_ReadResolution(dev.Id, ref res);
            }
            return all;
        }

        /// <summary>
        /// As SeldeNex_AllDevicesSetSSETRealDataAsync, main-mode devices first.
        /// </summary>
        public bool SeldeNex_AllDevicesSetSSETRealDataAsyncBaseMainDevice(ResolutionFile.PIXEL_INFO pixel)
        {
            SMART_RESOLUTIONEX res = pixel.ToResolution();
            List<uint> order = new List<uint>();
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                if (GetDeviceMode(dev.Id) == EnumDeviceMode.DeviceMode_MainDevice)
                {
                    order.Add(dev.Id);
                }
            }
            foreach (RENTAREN_DEVICE_IP dev in SeldeNexModel.GetDevIPList())
            {
                if (!order.Contains(dev.Id))
                {
                    order.Add(dev.Id);
                }
            }
            bool all = true;
            foreach (uint devId in order)
            {
                all &= SeldeNex_SetResolution(devId, res);
            }
            foreach (uint devId in order)
            {
                all &= SeldeNex_ReadResolution(devId, ref res);
            }
            return all;
        }
        #endregion

        #region 输出
        /// <summary>
        /// Sends one output; phy_ch is taken as the device's own channel 1..4.
        /// </summary>
        public bool SeldeNex_SetLedOutputChannel(uint devId, SMART_LED_OUTPUTCHANNEL ch)
        {
            uint phy = ((ch.phy_ch - 1) % OUTPUT_COUNT) + 1;
            return Command(devId, "sout", phy, ch.valid ? 1 : 0, ch.h_start, ch.v_start, ch.h_size, ch.v_size,
                ch.p_hpos_f, ch.p_vpos_f, ch.pix_hsize, ch.pix_vsize, ch.mirror, ch.rotation) != null;
        }

        public bool SeldeNex_SetLedScrFrame(uint devId, uint phyCh, SMART_LED_OUTPUTCHANNEL_FRAME frame)
        {
            return Command(devId, "sframe", ((phyCh - 1) % OUTPUT_COUNT) + 1, frame.bezelLeft, frame.bezelTop, frame.bezelRight, frame.bezelBottom) != null;
        }

        /// <summary>
        /// mask bit ch-1 set: that output is HDMI, clear: DVI. Once the device took it, the
        /// device's cached outputs take their bit.
        /// </summary>
        public bool SeldeNex_ChangeDisplayMode(uint devId, uint mask)
        {
            if (Command(devId, "sdisp", mask) == null)
            {
                return false;
            }
            lock (m_cacheLock)
            {
                foreach (SMART_LED_OUTPUTCHANNEL ch in m_smartOutputChannel)
                {
                    if (ch.devId == devId)
                    {
                        ch.displayMode = (mask >> (int)((ch.phy_ch - 1) % OUTPUT_COUNT)) & 1;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps a copy of the output in m_smartOutputChannel, replacing the one of the same
        /// device and channel, whose display mode it keeps; its screenId is the monitor Id
        /// (devId-1)*4+phy_ch.
        /// </summary>
        public void AddLedOutput(SMART_LED_OUTPUTCHANNEL ch)
        {
            SMART_LED_OUTPUTCHANNEL copy = ch.Copy();
            copy.screenId = (copy.devId - 1) * OUTPUT_COUNT + copy.phy_ch;
            Predicate<SMART_LED_OUTPUTCHANNEL> same = x => x.devId == copy.devId && x.phy_ch == copy.phy_ch;
            lock (m_cacheLock)
            {
                SMART_LED_OUTPUTCHANNEL old = m_smartOutputChannel.Find(same);
                if (old != null)
                {
                    copy.displayMode = old.displayMode;
                }
                Replace(m_smartOutputChannel, same, copy);
            }
        }

        /// <summary>
        /// Reads the device's four outputs; the valid ones go into m_smartOutputChannel.
        /// </summary>
        private bool ReadOutputs(uint devId)
        {
            lock (m_cacheLock)
            {
                m_smartOutputChannel.RemoveAll(x => x.devId == devId);
            }
            for (uint phy = 1; phy <= OUTPUT_COUNT; phy++)
            {
                List<string[]> reply = Command(devId, "gout", phy);
                if (reply == null || reply[0].Length < 19)
                {
                    return false;
                }
                string[] f = reply[0];
                SMART_LED_OUTPUTCHANNEL ch = new SMART_LED_OUTPUTCHANNEL();
                ch.devId = devId;
                ch.phy_ch = ToUInt(f[2]);
                ch.valid = f[3] == "1";
                ch.h_start = ToUInt(f[4]);
                ch.v_start = ToUInt(f[5]);
                ch.h_size = ToUInt(f[6]);
                ch.v_size = ToUInt(f[7]);
                ch.p_hpos_f = ToDouble(f[8]);
                ch.p_vpos_f = ToDouble(f[9]);
                ch.pix_hsize = ToDouble(f[10]);
                ch.pix_vsize = ToDouble(f[11]);
                ch.mirror = ToUInt(f[12]);
                ch.rotation = ToUInt(f[13]);
                ch.displayMode = ToUInt(f[14]);
                ch.vScreemEdge.bezelLeft = ToDouble(f[15]);
                ch.vScreemEdge.bezelTop = ToDouble(f[16]);
                ch.vScreemEdge.bezelRight = ToDouble(f[17]);
                ch.vScreemEdge.bezelBottom = ToDouble(f[18]);
                if (ch.valid)
                {
                    AddLedOutput(ch);
                }
            }
            return true;
        }
        #endregion

        #region 窗口
        /// <summary>
        /// What the device needs to show the part of win on monitor's output.
        /// </summary>
        public void SeldeNex_GetRotateParameters(SMART_WINCONTEXT win, Monitor monitor, ref SMART_ROTE_PARAMETERS rot)
        {
            GetRotateParameters(win, monitor.position.x, monitor.position.y, monitor.screenWidth, monitor.screenHeight,
                monitor.resolutionWidth, monitor.resolutionHeight, monitor.rotation, monitor.mirrorMode, ref rot);
        }

        /// <summary>
        /// The window's box in the pixels of an output whose screen (width x height mm, resW x
        /// resH pixels) is centred at (cx, cy) on the wall and turned by rotation degrees
        /// (clockwise, y down), mirrored left to right when mirror; then that box cut to the
        /// output. valid is 0 when the window does not reach the output.
        /// </summary>
        public static void GetRotateParameters(SMART_WINCONTEXT win, double cx, double cy, double width, double height,
            int resW, int resH, int rotation, bool mirror, ref SMART_ROTE_PARAMETERS rot)
        {
            int angle = ((rotation % 360) + 360) % 360;
            rot.rotation = (uint)angle;
            rot.mirror = mirror ? 1u : 0u;
            rot.valid = 0;
            rot.win_x = rot.win_y = rot.win_w = rot.win_h = 0;
            rot.out_x = rot.out_y = rot.out_w = rot.out_h = 0;
            if (width <= 0 || height <= 0 || resW <= 0 || resH <= 0 || win.win_hend <= win.win_hstart || win.win_vend <= win.win_vstart)
            {
                return;
            }
            double rad = angle * Math.PI / 180.0;
            double cos = Math.Cos(rad), sin = Math.Sin(rad);
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            double[] xs = { win.win_hstart, win.win_hend };
            double[] ys = { win.win_vstart, win.win_vend };
            foreach (double x in xs)
            {
                foreach (double y in ys)
                {
                    // wall to the screen's own frame, then to its pixels
                    double dx = x - cx, dy = y - cy;
                    double lx = dx * cos + dy * sin;
                    double ly = -dx * sin + dy * cos;
                    double px = (lx + width / 2) * resW / width;
                    double py = (ly + height / 2) * resH / height;
                    if (mirror)
                    {
                        px = resW - px;
                    }
                    minX = Math.Min(minX, px);
                    maxX = Math.Max(maxX, px);
                    minY = Math.Min(minY, py);
                    maxY = Math.Max(maxY, py);
                }
            }
            rot.win_x = (int)Math.Round(minX);
            rot.win_y = (int)Math.Round(minY);
            rot.win_w = (int)Math.Round(maxX) - rot.win_x;
            rot.win_h = (int)Math.Round(maxY) - rot.win_y;
            int x0 = Math.Max(0, rot.win_x), y0 = Math.Max(0, rot.win_y);
            int x1 = Math.Min(resW, rot.win_x + rot.win_w), y1 = Math.Min(resH, rot.win_y + rot.win_h);
            if (x1 > x0 && y1 > y0)
            {
                rot.valid = 1;
                rot.out_x = x0;
                rot.out_y = y0;
                rot.out_w = x1 - x0;
                rot.out_h = y1 - y0;
            }
        }

        private static string RoteText(SMART_ROTE_PARAMETERS r)
        {
            return string.Join(":", new object[] { r.phy_ch, r.valid, r.win_x, r.win_y, r.win_w, r.win_h,
                r.out_x, r.out_y, r.out_w, r.out_h, r.rotation, r.mirror });
        }

        public bool SeldeNex_MoveWindow(SMART_WINCONTEXT win, SMART_ROTE_PARAMETERS[] rot)
        {
            return SeldeNex_MoveWindow(win.devId, win, rot);
        }

        /// <summary>
        /// Opens or moves window win.WinId on the device; m_smartWindowList keeps it under the
        /// device's cascade head.
        /// </summary>
        public bool SeldeNex_MoveWindow(uint devId, SMART_WINCONTEXT win, SMART_ROTE_PARAMETERS[] rot)
        {
            SMART_ROTE_PARAMETERS[] four = new SMART_ROTE_PARAMETERS[OUTPUT_COUNT];
            for (int i = 0; i < OUTPUT_COUNT; i++)
            {
                four[i].phy_ch = (uint)(i + 1);
                if (rot != null && i < rot.Length)
                {
                    four[i] = rot[i];
                }
            }
            if (Command(devId, "swin", win.WinId, win.SourceId, win.win_full, win.win_hstart, win.win_vstart, win.win_hend, win.win_vend,
                win.pix_hsize_h, win.pix_vsize_h, RoteText(four[0]), RoteText(four[1]), RoteText(four[2]), RoteText(four[3])) == null)
            {
                return false;
            }
            win.devId = CascadeHead(devId);
            KeepWindow(win);
            return true;
        }

        private void KeepWindow(SMART_WINCONTEXT win)
        {
            lock (m_cacheLock)
            {
                Replace(m_smartWindowList, x => x.devId == win.devId && x.WinId == win.WinId, win);
            }
        }

        /// <summary>
        /// Closes window winId on the device, winId 0 every window of it.
        /// </summary>
        public bool SeldeNex_CloseWindow(uint devId, uint winId)
        {
            if (Command(devId, "cwin", winId) == null)
            {
                return false;
            }
            uint head = CascadeHead(devId);
            lock (m_cacheLock)
            {
                m_smartWindowList.RemoveAll(x => x.devId == head && (winId == 0 || x.WinId == winId));
            }
            return true;
        }

        /// <summary>
        /// Reads the device's windows; each is kept once, under the device's cascade head.
        /// </summary>
        private bool ReadWindows(uint devId)
        {
            List<string[]> reply = Command(devId, "gwin");
            if (reply == null)
            {
                return false;
            }
            uint head = CascadeHead(devId);
            foreach (string[] f in reply)
            {
                if (f.Length < 12)
                {
                    continue;
                }
                SMART_WINCONTEXT win = new SMART_WINCONTEXT();
                win.devId = head;
                win.WinId = ToUInt(f[3]);
                win.SourceId = ToInt(f[4]);
                win.win_full = ToInt(f[5]);
                win.win_hstart = ToDouble(f[6]);
                win.win_vstart = ToDouble(f[7]);
                win.win_hend = ToDouble(f[8]);
                win.win_vend = ToDouble(f[9]);
                win.pix_hsize_h = ToInt(f[10]);
                win.pix_vsize_h = ToInt(f[11]);
                lock (m_cacheLock)
                {
                    if (!m_smartWindowList.Exists(x => x.devId == head && x.WinId == win.WinId))
                    {
                        m_smartWindowList.Add(win);
                    }
                }
            }
            return true;
        }
        #endregion

        #region 场景
        public bool SeldeNex_SaveScene(uint devId, int sceneId)
        {
            return Command(devId, "ssave", sceneId) != null;
        }

        /// <summary>
        /// Calls the scene on the device, then reads that device's resolution, input, outputs and
        /// windows again (a cascade head's call replaces the cascade's windows).
        /// </summary>
        public bool SeldeNex_CallScene(uint devId, int sceneId)
        {
            if (Command(devId, "scall", sceneId) == null)
            {
                return false;
            }
            if (CascadeHead(devId) == devId)
            {
                lock (m_cacheLock)
                {
                    m_smartWindowList.RemoveAll(x => x.devId == devId);
                }
            }
            return ReadDevice(devId);
        }
        #endregion
    }
}
