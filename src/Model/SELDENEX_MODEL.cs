/*
 * Holds a single, process-wide, in-memory model of the configured devices. The device list is read
 * from an XML file and cascade links from a second XML file. From these the model builds a
 * device/channel tree for display and a hardware channel list from software-version queries.
 * loadDB must run first: it fills the static device list and pushes each mode to SeldeNexSDK. It
 * then builds a parent node per device, names the nodes through matchDeviceChannelName, and
 * applies links through Load_Linkdb. Links live in DevLink_NextDevId, where 0 means no link. Many
 * methods accept only ids 1..Count. A static helper prepends timestamped temperature lines to a
 * history file under a lock.
 */
using System;
using System.Xml;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Threading;

namespace XSpliteS.Model
{
    /**
     * @brief SeldenexModel 是一个数据模型对象，系统里面各个模块是要用到这个对象的数据来保持 
     **/
    public class SeldeNexModel
    {
        /// <summary>
        /// Created on the first GetInst call and kept for the rest of the process; the collections
        /// below are static, so they exist before and independently of this instance.
        /// </summary>
        static private SeldeNexModel m_inst = null;
        /// <summary>
        /// Tree of device nodes, each with channel children. loadDB and getInputChannelList rebuild
        /// it, and updateDevMode and updateInputchannelName edit it in place. The same collection
        /// instance is always kept, so anything bound to it sees the changes.
        /// </summary>
        static private ObservableCollection<InputChannel> m_inputChannel = new ObservableCollection<InputChannel>();
        /// <summary>
        /// The device list every lookup scans by Id. Order follows the dev elements in the XML
        /// file, and QueryDevicesVersion treats position i as device id i+1.
        /// </summary>
        static public ObservableCollection<RENTAREN_DEVICE_IP> m_devIpLists = new ObservableCollection<RENTAREN_DEVICE_IP>();
        /// <summary>
        /// Filled only by QueryDevicesVersion and handed out by GetDeviceInputList as the same
        /// instance, so a Clear here empties what callers hold.
        /// </summary>
        static private ObservableCollection<HardwareChannel> m_HardwareChannelList = new ObservableCollection<HardwareChannel>();
        /// <summary>
        /// Path of the device XML. loadDB sets it only when given a path longer than five
        /// characters, and saveDB writes back to it.
        /// </summary>
        private string m_database_file;
        /// <summary>
        /// Path of the cascade-link XML, set by SetDevLinkPath, read by Load_Linkdb and written by
        /// SaveDB_DevLinkdb.
        /// </summary>
        private string m_devLink_database_file;

        //设备互斥模式
        public static bool LimitedDiffDevice_Mode(EnumDeviceMode curDeviceMode, EnumDeviceMode nextDeviceMode)
        {
            // Returns true when switching from curDeviceMode to nextDeviceMode counts as
            // restricted. Traced: main→main gives false. Main→either Slave_GetCascade mode gives
            // true, while main→any other non-main mode falls through to false. Either
            // Slave_GetCascade mode→main gives true, and other non-main→main gives false. Any
            // non-main→non-main gives true.
            if ((curDeviceMode == EnumDeviceMode.DeviceMode_MainDevice) &&
               (nextDeviceMode == EnumDeviceMode.DeviceMode_MainDevice))
            {
                return false;
            }
            if ((curDeviceMode == EnumDeviceMode.DeviceMode_MainDevice) &&
               (nextDeviceMode != EnumDeviceMode.DeviceMode_MainDevice)
               )
            {
                //从主机切换给机器生成之后,需要询问,是否在这台设备上附加级联,还是传递给主机
                if ((EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal == nextDeviceMode) ||
                    (EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade == nextDeviceMode)
                    )
                {

                    return true;
                }
            }
            else if ((curDeviceMode != EnumDeviceMode.DeviceMode_MainDevice) &&
                      (nextDeviceMode == EnumDeviceMode.DeviceMode_MainDevice) /*主机从任何模式切换成主机的时候*/
                    )
            {
                if ((EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal == curDeviceMode) ||
                    (EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferCascade == curDeviceMode)
                    )
                {
                    return true;
                }
            }
            else if ((curDeviceMode != EnumDeviceMode.DeviceMode_MainDevice) &&
                      (nextDeviceMode != EnumDeviceMode.DeviceMode_MainDevice)
                     )
            {
                return true;
            }
            return false;
        }




        /// <summary>
        /// Last known status per device id, filled for ids 1..Count by GetDeviceStatus.
        /// UpdateDeviceStatusById treats the DEVICE_STATUS values as bit flags.
        /// </summary>
        private Dictionary<uint, DEVICE_STATUS> m_devStatus = new Dictionary<uint, DEVICE_STATUS>();
        //构造函数没有提供，则后台自动生成一个但是这个构造函数为private则从外面是无法使用
        private SeldeNexModel()
        {

        }
        //析构函数
        ~SeldeNexModel()
        {

        }
        //创建单例对象
        static public SeldeNexModel GetInst()
        {
            // Lazy creation without locking. Every later call returns the same instance.
            if (m_inst == null)
            {
                m_inst = new SeldeNexModel();
            }
            return m_inst;
        }

        /// <summary>
        /// Hands out the live static list rather than a copy, so edits made by the caller change
        /// the model directly.
        /// </summary>
        static public ObservableCollection<RENTAREN_DEVICE_IP> GetDevIPList()
        {
            return m_devIpLists;
        }

        //获得device的IP信息through devId
        /**
         * 通过设备Id来获得
         * @param devId 设备的id编号
         * @Param ref devInfor  将值存储在里面
         * @return 返回表示成功获得还是 
         **/
        public bool GetDeviceIP(uint devId, ref RENTAREN_DEVICE_IP devInfor)
        {
            // Linear search by Id that returns the first match. On a miss, devInfor is left as the
            // caller passed it. Unlike GetDevIPAddr, this assigns the list element itself, not the
            // result of GetCopy.
            int i = 0;
            int j = m_devIpLists.Count;
            for (i = 0; i < j; ++i)
            {
                if (m_devIpLists[i].Id == devId)
                {
                    devInfor = m_devIpLists[i];
                    return true;
                }
            }
            return false;
        }


        //上一个级联机的Id获取
        public bool GetPreLinkedDevId(uint devId, ref uint devPreDevId)
        {
            // Finds a device whose DevLink_NextDevId equals devId and returns its Id, but only if
            // that Id is within 1..Count. Example: with three devices and device 2 linked to 3,
            // asking for 3 yields 2. devPreDevId is written before the range test, so it can
            // change even when false is returned.
            int sum = m_devIpLists.Count;
            int i = 0;

            for (i = 0; i < sum; i++)
            {
                if (m_devIpLists[i].DevLink_NextDevId == devId)
                {
                    devPreDevId = m_devIpLists[i].Id;
                    if ((devPreDevId >= 1) && (devPreDevId <= sum))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //下一个级联机的Id 获取
        public bool GetNextLinkedDevId(uint devId, ref uint devNextDevId)
        {
            // Resets the result to 0, then reads the link of the matching device. True only when
            // the link is in 1..Count, so an unlinked device (0) gives false. Example: with four
            // devices, device 1 linked to 3 gives true and 3.
            devNextDevId = 0;
            int sum = m_devIpLists.Count;
            int i = 0;
            for (; i < sum; i++)
            {
                if (m_devIpLists[i].Id == devId)
                {
                    devNextDevId = m_devIpLists[i].DevLink_NextDevId;
                    if ((devNextDevId >= 1) && (devNextDevId <= sum))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /**
        *@brief  此函数设置ip和port，其他函数调用此函数用于将ip和port放置到到内存或者放到xml中
        *@param devId 与SeldeNexConfig.xml里面配置的device_id相等
        *@param ip 设备的ip，与SeldeNexConfig.xml里面配置的相等
        *@param port 设备的port，与SeldeNexConfig.xml里面配置的相等
        */
        public void setIPandPort(uint devId, String ip, int port)
        {
            // Changes only the first matching entry in memory, storing the port as text. Nothing
            // is saved here; saveDB must be called to persist the change. An unknown devId is a
            // no-op.
            int i = 0;
            int count = m_devIpLists.Count;
            for (; i < count; i++)
            {
                if (m_devIpLists[i].Id == devId)
                {
                    m_devIpLists[i].Ip = ip;
                    m_devIpLists[i].Port = port.ToString();
                    break;
                }
            }
        }

        /// <summary>
        /// Same pattern for the USB card fields, comparing after casting each Id to int. The change
        /// stays in memory until saveDB.
        /// </summary>
        public void setUsbCardIpandPort(int devId, String ip, String port)
        {
            int i = 0;
            int count = m_devIpLists.Count;
            for (; i < count; i++)
            {
                if ((int)m_devIpLists[i].Id == devId)
                {
                    m_devIpLists[i].UsbCardIP = ip;
                    m_devIpLists[i].UsbCardPort = port;
                    break;
                }
            }
        }

        //添加路径即可
        public void SetDevLinkPath(string databaseFile)
        {
            // Either branch leaves the path set to the argument. Nothing is read here; Load_Linkdb
            // uses the path later.
            if (databaseFile.Length > 5)
            {
                m_devLink_database_file = databaseFile;
            }
            m_devLink_database_file = databaseFile;
        }


        /// <summary>
        /// Applies cascade links from the link file onto devices already in m_devIpLists, so it
        /// must run after the list is filled (loadDB calls it last). Any exception, such as a
        /// missing file or a missing Id attribute, is only printed. Elements after the failure are
        /// skipped, but links already set stay.
        /// </summary>
        public void Load_Linkdb()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(m_devLink_database_file);
                XmlNodeList lst = doc.GetElementsByTagName("dev_list");
                foreach (XmlNode node in lst)
                {
                    XmlElement element = (XmlElement)node;
                    //获取dev_list所有子节点  
                    XmlNodeList subList = element.ChildNodes;

                    //遍历subList  
                    foreach (XmlNode subNode in subList)
                    {
                        // uint.TryParse writes 0 on failure, so an unparseable Id becomes 0 and
                        // matches no normal device. An element without DevLinkNextDevId leaves
                        // that device's link as it was (0 after loadDB).
                        uint cur_dev_id = 1;
                        uint linked_dev_id = 0;

                        uint.TryParse(subNode.Attributes["Id"].Value, out cur_dev_id);
                        if (null != subNode.Attributes.GetNamedItem("DevLinkNextDevId"))
                        {
                            uint.TryParse(subNode.Attributes["DevLinkNextDevId"].Value, out linked_dev_id);
                            // A link above the device count is treated as no link. Example: with 3
                            // devices, a value of 5 becomes 0.
                            if (linked_dev_id > (uint)m_devIpLists.Count)
                            {
                                linked_dev_id = 0;
                            }
                            int j = 0;
                            for (j = 0; j < m_devIpLists.Count; ++j)
                            {
                                if (m_devIpLists[j].Id == cur_dev_id)
                                {
                                    m_devIpLists[j].DevLink_NextDevId = linked_dev_id;
                                    break;
                                }
                            }
                        }
                    }
                }//end foreach
            }
            catch (System.Exception err)
            {
                Console.WriteLine(err.Message);
            }
        }
        //==========
        /**
        *@brief 将配置信息放到内存模型对象中
        *@param database_file 配置文件的路径
        *@return false或者true
        */
        public bool loadDB(string database_file = "")
        {
            // With the default empty argument, the previously remembered path is reloaded. Both
            // lists are cleared before doc.Load, so a load exception propagates to the caller and
            // leaves them empty.
            if (database_file.Length > 5)
            {
                m_database_file = database_file;
            }
            m_devIpLists.Clear();
            m_inputChannel.Clear();
            XmlDocument doc = new XmlDocument();
            doc.Load(m_database_file);

            XmlNodeList lst = doc.GetElementsByTagName("dev_list");
            // Each device's mode is pushed to the SDK as it is read. saveDB later asks the SDK for
            // the mode instead of reading deviceMode from this list, so the two must stay in step.
            SeldeNexSDK sdk = SeldeNexSDK.GetInst();
            foreach (XmlNode node in lst)
            {
                XmlElement element = (XmlElement)node;
                //获取dev_list所有子节点  
                XmlNodeList subList = element.ChildNodes;

                //遍历subList  
                foreach (XmlNode subNode in subList)
                {
                    RENTAREN_DEVICE_IP device_ip = new RENTAREN_DEVICE_IP();
                    uint idTemp = 1;
                    // A non-numeric Id leaves idTemp at 0, because TryParse overwrites the default
                    // of 1.
                    uint.TryParse(subNode.Attributes["Id"].Value, out idTemp);
                    device_ip.Id = idTemp;

                    // Links start cleared here and are restored by Load_Linkdb at the end of
                    // loadDB.
                    device_ip.DevLink_NextDevId = 0;
                    // Each of these attributes is required. A missing one makes the indexer return
                    // null, and the .Value access throws, ending the load with only part of the
                    // list filled.
                    device_ip.Ip = subNode.Attributes["Ip"].Value;
                    device_ip.Port = subNode.Attributes["Port"].Value;
                    device_ip.dev_Name = subNode.Attributes["Name"].Value;
                    device_ip.Status = subNode.Attributes["Status"].Value;

                    // Int32.Parse throws on a non-numeric DevMode, unlike the Id, which quietly
                    // falls back to 0.
                    device_ip.deviceMode = Int32.Parse(subNode.Attributes["DevMode"].Value);
                    sdk.UpdateDeviceMode(device_ip.Id, (EnumDeviceMode)device_ip.deviceMode);


                    device_ip.UsbCardPort = subNode.Attributes["UsbCardPort"].Value;
                    device_ip.UsbCardIP = subNode.Attributes["UsbCardIP"].Value;
                    m_devIpLists.Add(device_ip);
                }
            }//end foreach

            //将Xml配置文件里面的数据解析出来放形成二维列表结构
            for (int i = 0; i < m_devIpLists.Count; i++)
            {
                // Builds one device node per entry, with ChannelId equal to the device Id. Each
                // node gets two channel children with ChannelId 0 and 1. getInputChannelList and
                // updateDevMode later reduce this to a single child chosen by mode.
                RENTAREN_DEVICE_IP ipObj = m_devIpLists[i];
                InputChannel parentChannel = new InputChannel();
                parentChannel.Name = "";
                parentChannel.ChannelId = ipObj.Id;
                parentChannel.DeviceId = parentChannel.ChannelId;

                parentChannel.Type = NODETYPE.NODETYPE_DEVICE;
                parentChannel.Name = ipObj.dev_Name;


                InputChannel childChannel_1 = new InputChannel();
                childChannel_1.DeviceId = parentChannel.ChannelId;
                childChannel_1.ChannelId = 0;
                childChannel_1.Type = NODETYPE.NODETYPE_CHANNEL;
                parentChannel.Childs.Add(childChannel_1);

                InputChannel childChannel_2 = new InputChannel();
                childChannel_2.DeviceId = parentChannel.ChannelId;
                childChannel_2.ChannelId = 1;
                childChannel_2.Type = NODETYPE.NODETYPE_CHANNEL;
                parentChannel.Childs.Add(childChannel_2);

                m_inputChannel.Add(parentChannel);
            }
            // Names and icons are filled once the whole tree exists. Links come last because
            // Load_Linkdb only updates entries already in the list.
            matchDeviceChannelName();
            //设备的关联性数据加载
            Load_Linkdb();

            return true;
        }
        //==========
        /**
         * @brief 将级联之间的关系存储到文件中 
         **/
        public void SaveDB_DevLinkdb( )
        {
            // Writes only Id and DevLinkNextDevId per device. A link above the device count is
            // reset to 0 in memory as well as in the file.
            XmlDocument doc = new XmlDocument();
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);//创建类型声明节点  
            doc.AppendChild(dec);
            //创建根节点  
            XmlElement root = doc.CreateElement("dev_list");
            if (m_devIpLists != null)
            {
                int totalDevCount = m_devIpLists.Count;
                for (int i = 0; i < m_devIpLists.Count; i++)
                {
                    RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                    XmlElement child = doc.CreateElement("dev");
                    child.SetAttribute("Id", device_ip.Id.ToString());
                    // Example: with 4 devices, a stored link of 6 is saved as 0 and also left as 0
                    // in the list.
                    if (device_ip.DevLink_NextDevId > totalDevCount)
                    {
                        device_ip.DevLink_NextDevId = 0;
                    }

                    child.SetAttribute("DevLinkNextDevId", device_ip.DevLink_NextDevId.ToString());
                    root.AppendChild(child);//添加到根节点  
                }//end for
            }//datastruct check
            doc.AppendChild(root);//最后添加到文档中  
            //最后保存  
            doc.Save(m_devLink_database_file);
        }
        //==========
        /**
        *@brief 将内存对象中的设备信息保存到Xml文件中
        **/
        public void saveDB()
        {
            // Writes one dev element with every attribute loadDB reads, so a save followed by a
            // load round-trips the list. The whole file is rewritten each time.
            XmlDocument doc = new XmlDocument();
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", null);//创建类型声明节点  
            doc.AppendChild(dec);
            //创建根节点  
            XmlElement root = doc.CreateElement("dev_list");
            if (m_devIpLists != null)
            {
                for (int i = 0; i < m_devIpLists.Count; i++)
                {
                    RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                    XmlElement child = doc.CreateElement("dev");
                    child.SetAttribute("Id", device_ip.Id.ToString());
                    child.SetAttribute("Ip", device_ip.Ip);
                    child.SetAttribute("Port", device_ip.Port);
                    child.SetAttribute("Name", device_ip.dev_Name);
                    child.SetAttribute("Status", device_ip.Status);
                    child.SetAttribute("UsbCardIP", device_ip.UsbCardIP);
                    child.SetAttribute("UsbCardPort", device_ip.UsbCardPort);


                    EnumDeviceMode curDeviceMode = EnumDeviceMode.DeviceMode_MainDevice;
                    // The mode written is the SDK's current mode for this Id, not
                    // device_ip.deviceMode. A mode changed only through updateDevMode is therefore
                    // not what gets saved.
                    curDeviceMode = SeldeNexSDK.GetInst().GetDeviceMode(device_ip.Id);
                    child.SetAttribute("DevMode", ((int)curDeviceMode).ToString());
                    root.AppendChild(child);//添加到根节点  
                }
            }//datastruct check
            doc.AppendChild(root);//最后添加到文档中  
            //最后保存  
            doc.Save(m_database_file);
         
        }

        /**
        * @brief 在对象设备列表中查找指定的设备,如果能找到则返回true
        * @param devId 想要获得的设备Id
        * @param ip 如果有则将设备信息存储到这里
        * @return true:find device id false:not find
        **/
        public bool GetDevIPAddr(uint devId, ref RENTAREN_DEVICE_IP ip)
        {
            // Returns whatever GetCopy gives for the first match instead of the list element
            // itself. ip is unchanged on a miss.
            for (int i = 0; i < m_devIpLists.Count; i++)
            {
                RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                if (device_ip.Id == devId)
                {
                    ip = device_ip.GetCopy();
                    return true;
                }
            }
            return false;
        }
        /**
        * @brief 获得设备的数量
        * @return 设备的列表的长度
        **/
        public int GetDeviceCount()
        {
            return m_devIpLists.Count;
        }
        /**
         * @brief 通过设备Id，得到该设备的模式
         * @param [in] devId 唯一的设备编号
         * @param [out] devmode 设备的模式如：主机，机器
         **/
        public void getModeById(int devId, ref int devMode)
        {
            // No return value signals a miss: devMode keeps the caller's value when no device
            // matches, so that value acts as the default.
            if (m_devIpLists != null)
            {
                for (int i = 0; i < m_devIpLists.Count; i++)
                {
                    RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                    if (device_ip.Id == (uint)devId)
                    {
                        devMode = device_ip.deviceMode;
                        break;
                    }
                }
            }
            
        }

        public bool QueryDevicesVersion()
        {
            // Rebuilds the hardware list from scratch. Device position i is queried as id i+1, so
            // this relies on ids matching list positions. Devices whose version query fails are
            // left out, and the method returns true whatever happens.
            SeldeNexSDK sdkDevice = SeldeNexSDK.GetInst();
            //Channel list
            m_HardwareChannelList.Clear();

            String softVersion;
            int deviceSum = m_devIpLists.Count;
            bool isOpenChannel = false;

            for (int i = 0; i < deviceSum; i++)
            {
                isOpenChannel = false;
                // Example: the third entry in m_devIpLists is queried as id 3, whatever its stored
                // Id is.
                uint dev_Id = (uint)(i + 1);
                SMART_INPUT_CHANNEL inputChannel = new SMART_INPUT_CHANNEL();
                // Valid comes from the SDK's input-channel entry for this id. It stays false when
                // there is none.
                if (SeldeNexModel.GetInst().GetDeviceInputChannelById(dev_Id, ref inputChannel))
                {
                    isOpenChannel = inputChannel.bValid;
                }
                if (sdkDevice.SmartKeke_getSoftwareVersion(dev_Id, out softVersion))
                {

                    RENTAREN_DEVICE_IP device_ipObj = m_devIpLists[i];

                    HardwareChannel hardwareChannel = new HardwareChannel();
                    hardwareChannel.ID = device_ipObj.Id;
                    hardwareChannel.NodeType = NODETYPE.NODETYPE_DEVICE;
                    hardwareChannel.Valid = isOpenChannel;
                    hardwareChannel.Name = "DEVICE: " + device_ipObj.dev_Name;
                    // Adds exactly one child, whose Name carries the software version string
                    // rather than a channel name.
                    for (int j = 0; j < 1; j++)
                    {
                        HardwareChannel sourceObj = new HardwareChannel();
                        sourceObj.NodeType = NODETYPE.NODETYPE_CHANNEL;
                        sourceObj.Valid = isOpenChannel;
                        sourceObj.Name = softVersion;
                        sourceObj.ID = 0;
                        hardwareChannel.Childs.Add(sourceObj);
                    }
                    m_HardwareChannelList.Add(hardwareChannel);
                }
            }
            return true;
        }
        /**
       * @brief 取出全部的channelList列表
       * @return 返回全部的channelList列表
       **/
        public ObservableCollection<HardwareChannel> GetDeviceInputList()
        {
            return m_HardwareChannelList;
        }

        
        /// <summary>
        /// Needs both a device with this Id in m_devIpLists and an entry with the same devId in the
        /// SDK's m_smartInputChannelList. The first such entry is returned; otherwise inputChannel
        /// is untouched and the result is false.
        /// </summary>
        public bool GetDeviceInputChannelById(uint devId, ref SMART_INPUT_CHANNEL inputChannel)
        {
            SeldeNexSDK sdkDevice = SeldeNexSDK.GetInst();
            for (int i = 0; i < m_devIpLists.Count; i++)
            {
                RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                if (device_ip.Id == devId)
                {
                    for (int j = 0; j < sdkDevice.m_smartInputChannelList.Count; j++)
                    {
                        SMART_INPUT_CHANNEL inputChannelObj = sdkDevice.m_smartInputChannelList[j];
                        if (inputChannelObj.devId == devId)
                        {
                            inputChannel = inputChannelObj;
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Rebuilds the tree with one child per device, instead of the two that loadDB adds. It
        /// returns the same static collection instance, cleared and refilled, so earlier holders
        /// see the new contents.
        /// </summary>
        public ObservableCollection<InputChannel> getInputChannelList()
        {
            SeldeNexSDK sdkDevice = SeldeNexSDK.GetInst();
            m_inputChannel.Clear(); //清楚原有的列表
            for (int i = 0; i < m_devIpLists.Count; i++)
            {
                RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                uint dev_Id = device_ip.Id;
                InputChannel parentChannel = new InputChannel();
                parentChannel.DeviceId = dev_Id;
                parentChannel.ChannelId = dev_Id;
                parentChannel.Type = NODETYPE.NODETYPE_DEVICE;
                parentChannel.Name = device_ip.dev_Name;


                // Created before the search, so a device with no SDK entry still gets a child,
                // with bValid left at its default.
                InputChannel child = new InputChannel();
                for (int j = 0; j < sdkDevice.m_smartInputChannelList.Count; j++)
                {
                    SMART_INPUT_CHANNEL inputchannelObj = sdkDevice.m_smartInputChannelList[j];
                    if (inputchannelObj.devId == parentChannel.ChannelId)
                    {
                        child.bValid = inputchannelObj.bValid;
                        break;
                    }
                }


                child.DeviceId = parentChannel.ChannelId;
                child.Type = NODETYPE.NODETYPE_CHANNEL;
                //只有主机则配置为1,否者为0
                if (device_ip.deviceMode == (int)EnumDeviceMode.DeviceMode_MainDevice)
                {
                    // Example: a main device's single child is channel 0; any other mode gets
                    // channel 1.
                    child.ChannelId = 0;
                }
                else
                {
                    child.ChannelId = 1;
                }
                parentChannel.Childs.Add(child);

                m_inputChannel.Add(parentChannel);
            }
            matchDeviceChannelName();
            return m_inputChannel;
        }
        //更新级联数据
        public void updateDevLink_NextDevId(uint devId, uint LinkDevId)
        {
            // Sets devId's link, then clears any other device pointing at the same target, so each
            // target has at most one predecessor. Example: with 1→3, calling (2, 3) leaves 2→3 and
            // 1→0.
            int i = 0;
           
            for (i = 0; i < m_devIpLists.Count; i++)
            {
                if (devId == m_devIpLists[i].Id)
                {
                    m_devIpLists[i].DevLink_NextDevId = LinkDevId;
                }
            }

            for (i = 0; i < m_devIpLists.Count; i++)
            {
                if ((devId != m_devIpLists[i].Id)
                    && (m_devIpLists[i].DevLink_NextDevId == LinkDevId))
                {

                    m_devIpLists[i].DevLink_NextDevId = 0;
                }
            }


        }
        //删除级联设备节点
        public void deleteAllLinkWithDevId(uint devId, EnumDeviceMode DeviceMode)
        {
            //才机器需要调查,主机器默认是摄像机器圈的末尾端点
            if (DeviceMode != EnumDeviceMode.DeviceMode_MainDevice)
            {
                // For a main device, nothing changes. Otherwise only devId's outgoing link is
                // cleared; links from other devices pointing at devId remain.
                for (int i = 0; i < m_devIpLists.Count; i++)
                {
                    if (m_devIpLists[i].Id == devId)
                    {
                        m_devIpLists[i].DevLink_NextDevId = 0;
                    }
                }
            }
        }
        //对某一个设备修改模式信息
        public void updateDevMode(uint devId, EnumDeviceMode devMode)
        {
            /**
             * @note 1.更新inputChannel map显示,主要是更新inputchannel数据结构体
             **/
            for (int i = 0, j = m_inputChannel.Count; i < j; ++i)
            {
                // Tree nodes are matched by ChannelId, which equals the device id for device
                // nodes. With two children, the one the new mode does not use is removed. With one
                // child, it is renumbered. With none, a child is added. Only the tree and
                // deviceMode change; the SDK and files are not touched.
                if (devId == m_inputChannel[i].ChannelId)
                {
                    int iSubChildCount = m_inputChannel[i].Childs.Count;
                    // Example: switching to main removes the child with ChannelId 1 and keeps
                    // channel 0; any other mode removes channel 0.
                    if (2 == iSubChildCount)/**<以前是两个子节点多路输入模式,直接删除一个节点*/
                    {
                        for (int k = 0; k < iSubChildCount; ++k)
                        {
                            if (devMode == EnumDeviceMode.DeviceMode_MainDevice)
                            {
                                if (m_inputChannel[i].Childs[k].ChannelId == 1)
                                {
                                    m_inputChannel[i].Childs.RemoveAt(k);
                                    break;
                                }
                            }
                            else
                            {
                                if (m_inputChannel[i].Childs[k].ChannelId == 0)
                                {
                                    m_inputChannel[i].Childs.RemoveAt(k);
                                    break;
                                }
                            }
                        }
                    }
                    else if (1 == iSubChildCount)/**由多路输入换成单路输入*/
                    {
                        if (devMode == EnumDeviceMode.DeviceMode_MainDevice)
                        {
                            m_inputChannel[i].Childs[0].ChannelId = 0;
                        }
                        else
                        {
                            m_inputChannel[i].Childs[0].ChannelId = 1;
                        }
                    }
                    else if (0 == iSubChildCount)//已经没有信号子节点的情况,需要重新添加回去
                    {
                        InputChannel child = new InputChannel();
                        child.DeviceId = devId;
                        child.Type = NODETYPE.NODETYPE_CHANNEL;
                        if (devMode == EnumDeviceMode.DeviceMode_MainDevice)
                        {
                            child.ChannelId = 0;
                            m_inputChannel[i].Childs.Add(child);
                        }
                        else
                        {
                            child.ChannelId = 1;
                            m_inputChannel[i].Childs.Add(child);
                            m_inputChannel[i].Childs[0].ChannelId = 1;

                        }
                    }
                    break;
                }
            }

            /**
             * @note 2.更新内存数据结构体
             **/
            for (int i = 0; i < m_devIpLists.Count; i++)
            {
                RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                if (devId == device_ip.Id)
                {
                    // This updates only the model field. saveDB takes its DevMode from the SDK, so
                    // the SDK must be updated separately for the change to be saved.
                    device_ip.deviceMode = (int)devMode;
                }
            }
        }

        //修改所有的模式(系统保存的过程中调用即可)
        public void updateAllDevMode()
        {
            //1.更新内存数据结构体
            for (int i = 0; i < m_devIpLists.Count; i++)
            {
                // Reapplies each device's stored mode to its tree node. This reduces the two-child
                // nodes built by loadDB to one child, after which names and icons are refreshed.
                RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                int deviceModeId = device_ip.deviceMode;
                uint devId = device_ip.Id;
                updateDevMode(devId, (EnumDeviceMode)deviceModeId);
                
            }
            matchDeviceChannelName();
        }
        //更新名字
        public void updateDeviceName(uint devId, String devName)
        {
            // Renames the first matching device, then rewrites the whole device file through
            // saveDB, even when no device matched.
            for (int i = 0; i < m_devIpLists.Count; i++)
            {
                RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                uint id = device_ip.Id;
                if (devId == id)
                {
                    device_ip.dev_Name = devName;
                    // Assigning through the indexer makes ObservableCollection raise a Replace
                    // notification, so bound views refresh even though the same object is stored
                    // back.
                    m_devIpLists[i] = device_ip;
                    break;
                }
            }
            saveDB();
        }

        public void updateInputchannelName(uint devId, int channelId, String newName)
        {
            // A negative channelId renames the device node itself; otherwise the first child with
            // that ChannelId is renamed. Only the tree changes, not m_devIpLists or the name list.
            for (int i = 0, j = m_inputChannel.Count; i < j; ++i)
            {
                if (devId == m_inputChannel[i].ChannelId)
                {
                 
                    if (channelId < 0)
                    {
                        m_inputChannel[i].Name = newName;
                    }
                    else
                    {

                        for (int k = 0; k < m_inputChannel[i].Childs.Count; k++)
                        {
                            if (m_inputChannel[i].Childs[k].ChannelId == channelId)
                            {
                                m_inputChannel[i].Childs[k].Name = newName;
                                break;
                            }
                        }
                    }
                    break;
                }
            }
        }

        public bool QueryDeviceTemprature(uint devId, ref SmartkateTemprature tempRature)
        {
            for (int i = 0; i < m_devIpLists.Count; i++)
            {
                RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
            }
            return false;
        }
        //直接转化成字符串
        private static String TempratureToString(int devId, SmartkateTemprature Temprature)
        {
            // Produces "[ip]  " followed by the temperature's ToString text. If several entries
            // match, the last one wins, and an unknown devId gives an empty string.
            string ip = "";
            String retTempratureString = "";
            for (int i = 0; i < m_devIpLists.Count; i++)
            {
                RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                if ((int)device_ip.Id == devId)
                {
                    ip = device_ip.Ip;
                    retTempratureString = "[" + ip + "]" + "  " + Temprature.ToString();

                }
            }
            return retTempratureString;
        }

        /// <summary>
        /// Serialises writers of the history file across threads; it is static because the method
        /// using it is static.
        /// </summary>
        private static object m_historyWriteLock = new object();
        //查询温度值
        public static bool QueryDeviceTempratureAndSaveToFile(SmartkateTemprature tempRature)
        {
            System.IO.FileStream historyStream = null;
            try
            {
                // Waits up to 200 ms for the lock. If it cannot get it, false is returned and
                // nothing is written.
                if (System.Threading.Monitor.TryEnter(m_historyWriteLock, 200))
                {
                    String curTempRature = "";
                    String hardwareTempratureStateStr = TempratureToString(tempRature.devId, tempRature);
                    curTempRature += hardwareTempratureStateStr + "\n";
                    //write file
                    String fileName = Global.App_path + "\\Data\\history.temp";
                    historyStream = new System.IO.FileStream(fileName, System.IO.FileMode.OpenOrCreate);
                    long length = historyStream.Length;
                    // The limit is 2048 × 1024 = 2,097,152 bytes. A larger file is deleted and
                    // started again empty before the new entry is added.
                    if (length > (2048 * 1024))
                    {
                        historyStream.Close();
                        File.Delete(fileName);
                        historyStream = new System.IO.FileStream(fileName, System.IO.FileMode.OpenOrCreate);

                    }
                    // Reads the whole existing history so the new entry can be placed in front of
                    // it, keeping the newest entry first.
                    System.IO.StreamReader reader = new System.IO.StreamReader(historyStream);
                    var curfiledata = reader.ReadToEnd();
                    System.IO.StreamWriter historyWriter = new System.IO.StreamWriter(historyStream);
                    try
                    {
                        {
                            // 获取时间  
                            DateTime currentTime = DateTime.Now;
                            String curDataTimeString = currentTime.ToString("yyyy-MM-dd HH:mm:ss\n");
                            // The entry is a timestamp line, then the temperature line, then all
                            // previous content. WriteLine adds a final newline.
                            System.Text.StringBuilder sb = new System.Text.StringBuilder(curTempRature.Length + curfiledata.Length + curDataTimeString.Length);
                            sb.Append(curDataTimeString);
                            sb.Append(curTempRature);
                            sb.Append(curfiledata);
                            // Writing from the start overwrites the old bytes. The new text is the
                            // old text plus more, so no stale tail is left after it.
                            historyStream.Seek(0, SeekOrigin.Begin);
                            historyWriter.WriteLine(sb.ToString());
                        }
                    }
                    catch (System.Exception err)
                    {
                        Console.WriteLine(err.Message);
                    }
                    finally
                    {
                        // Runs whether or not the write failed, so the lock is always released
                        // once taken. The method still returns true if the inner write threw.
                        historyWriter.Close();
                        historyStream.Close();
                        System.Threading.Monitor.Exit(m_historyWriteLock);
                    }
                    return true;
                }

            }
            catch (System.Exception err)
            {
                Console.WriteLine(err.Message);
                // A file that could not be opened, deleted or read leaves neither the stream
                // nor the lock held for the next writer.
                if (historyStream != null)
                {
                    historyStream.Close();
                }
                // IsEntered is true only if this thread holds the lock, so Exit runs only when
                // this call actually took it.
                if (System.Threading.Monitor.IsEntered(m_historyWriteLock))
                {
                    System.Threading.Monitor.Exit(m_historyWriteLock);
                }
            }
            return false;
        }

        //采汞建立链接映射关系
        public void matchDeviceChannelName()
        {
            // For each device node, asks NamelistMangr for names by device id with index 0. The
            // node's own name is filled only when it has at most one character. Each child gets
            // channel0 or channel1 by the SDK's mode, plus icons by the SDK channel's bValid.
            // Nodes without a name entry, and children whose SDK mode query fails, are left
            // untouched.
            NamelistMangr _namelist_mgr = NamelistMangr.GetInst();

            int channelCount = m_inputChannel.Count;

            uint id = 0;

            SeldeNexSDK sdkobj = SeldeNexSDK.GetInst();
            SeldeNexModel modelObj = SeldeNexModel.GetInst();
            for (int i = 0; i < channelCount; i++)
            {
                id = m_inputChannel[i].ChannelId;
                SmartDevice dev = _namelist_mgr.getChannelNameById(id, 0);
                if (null != dev)
                {
                    // A name of length 0 or 1 is treated as unset; anything longer, such as a name
                    // from updateInputchannelName, is kept.
                    if (m_inputChannel[i].Name.Length <= 1)
                        m_inputChannel[i].Name = dev.name;

                    for (int j = 0; j < m_inputChannel[i].Childs.Count; j++)
                    {
                        EnumDeviceMode mode = EnumDeviceMode.DeviceMode_MainDevice;
 		if (sdkobj.GetDeviceMode(id, ref mode))
                        {
                            EnumDeviceMode cascadeMode = EnumDeviceMode.DeviceMode_MainDevice;
                            sdkobj.getDeviceCascadeMode(id, ref cascadeMode);


                            bool isOpenChannel = false;
                            SMART_INPUT_CHANNEL inputChannel = new SMART_INPUT_CHANNEL();
                            if (modelObj.GetDeviceInputChannelById(id, ref inputChannel))
                            {
                                isOpenChannel = inputChannel.bValid;
                            }
                            //在判断是机器还是主机
                            if (EnumDeviceMode.DeviceMode_MainDevice == mode)
                            {
                                m_inputChannel[i].Childs[j].Name = dev.channel0;
                            }
                            else
                            {

                                m_inputChannel[i].Childs[j].Name = dev.channel1;
                            }


                            String iconName;
                            String iconRoot;
                            // Example: an SDK entry with bValid true gives green child icons and
                            // the normal root icon; a missing entry or false gives the gray and
                            // disabled icons.
                            if (isOpenChannel)
                            {
                                iconName = Global.App_path + "/Images/greenStone.png";
                                iconRoot = Global.App_path + "/Images/favicon.png";
                            }
                            else
                            {
                                iconName = Global.App_path + "/Images/grayStone.png";
                                iconRoot = Global.App_path + "/Images/favicon_disenble.png";
                            }
                            m_inputChannel[i].Childs[j].Icon = iconName;
                            m_inputChannel[i].Icon = iconRoot;
                        }
                    }
                }
            }
        }

        public bool DevicesCallSceneId(int combScr, int sceneId)
        {

            // Calls the scene on every device in list order. Only the last call's result is
            // returned, so earlier failures do not show, and an empty list gives false.
            bool ret = false;
            object objlock = new object();
            lock (objlock)
            {
                for (int i = 0; i < m_devIpLists.Count; i++)
                {
                    RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                    {
                        ret = SeldeNexSDK.GetInst().SeldeNex_CallScene(device_ip.Id, sceneId);
                    }
                }
            }
            return ret;
        }

        public bool DevicesSaveSceneId(int sceneId)
        {

            // Same pattern as DevicesCallSceneId: every device saves the scene, and the result
            // reflects only the last device.
            bool ret = false;

            object objlock = new object();

            lock (objlock)
            {
                for (int i = 0; i < m_devIpLists.Count; i++)
                {
                    RENTAREN_DEVICE_IP device_ip = m_devIpLists[i];
                    uint devId = device_ip.Id;
                    {
                        ret = SeldeNexSDK.GetInst().SeldeNex_SaveScene(devId, sceneId);
                    }
                }
            }
            return ret;
        }

        //获取设备状态,如果返回false设置m_devStatus信息
        public bool GetDeviceStatus()
        {
            // Polls ids 1..Count and stores each successful answer; a failed query keeps the
            // previously stored value. It returns false if any stored status for those ids is not
            // NORMAL. Example: three devices where id 2 reports a non-normal status gives false.
            DEVICE_STATUS status = DEVICE_STATUS.DEVICE_STATUS_NORMAL;
            int max_dev_id = m_devIpLists.Count;
            for (uint i = 1; i <= max_dev_id; i++)
            {
                if (SeldeNexSDK.GetInst().SeldeNex_QueryDeviceStatus(i, ref status))
                {
                    m_devStatus[i] = status;
                }
            }

            for (uint i = 1; i <= max_dev_id; i++)
            {
                if (m_devStatus.ContainsKey(i))
                {
                    status = m_devStatus[i];
                    if (status != DEVICE_STATUS.DEVICE_STATUS_NORMAL)
                    {
                        return false;
                    }
                }
            }


            return true;
        }

        /// <summary>
        /// Clears the given bits from the stored status. For example, stored bits 0110 with
        /// devStatus bits 0010 leave 0100. An id never stored by GetDeviceStatus gives false and
        /// stays absent.
        /// </summary>
        public bool UpdateDeviceStatusById(uint devId, DEVICE_STATUS devStatus)
        {
            UInt32 devStatus_32 = 0;
            UInt32 beNotifyDS_32 = (UInt32)devStatus;

            if (m_devStatus.ContainsKey(devId))
            {
                devStatus_32 = (UInt32)m_devStatus[devId];
                devStatus_32 &= ~beNotifyDS_32;
                m_devStatus[devId] = (DEVICE_STATUS)devStatus_32;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns the last stored value from GetDeviceStatus or UpdateDeviceStatusById. It gives
        /// false for an id that neither has stored.
        /// </summary>
        public bool GetDeviceStatusById(uint devId, ref DEVICE_STATUS devStatus)
        {
            if (m_devStatus.ContainsKey(devId))
            {
                devStatus = m_devStatus[devId];
                return true;
            }
            return false;
        }

    }
    //============
    /**
     * PlayerRunStatus
     */
    public class PlayerRunStatus
    {
        /// <summary>
        /// Plain mutable holder. The constructor sets nothing, so the fields start at their
        /// defaults: the enum's zero value, false and 0.
        /// </summary>
        public PlayStatus status;
        public bool loopStatus;
        public uint playingFileCount;
        public uint playingFileId;
        public PlayerRunStatus()
        {


        }

    };
}
