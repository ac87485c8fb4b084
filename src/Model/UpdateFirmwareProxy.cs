/*
 * Drives a device firmware upgrade through a single ActiveTaskThread that is shared by one static
 * instance. Callers first connect with TryToConnectDevice, then send the start command with
 * UpdateDeviceStartFlag and the image with UpdateDeviceFirmwareData, and finish with
 * UpdateDeviceEndFlag, which stops the task and closes the SeldeNexSDK connection. The start and
 * data calls hold m_lock so they do not overlap, while connect and end take no lock.
 */
using System;
using System.Net.Sockets;
using XSpliteS.Model;
using XSpliteS.Commun;

using XSpliteS.GUII.Dlg;

namespace XSpliteS.Model
{
    class UpdateFirmwareProxy
    {
        /// <summary>
        /// Returns the instance that the static initializer of m_inst creates, so every caller
        /// works with the same connection agent.
        /// </summary>
        public static UpdateFirmwareProxy GetInst()
        {
            return m_inst;
        }


        /// <summary>
        /// A port that fails to parse becomes 0. The method makes up to 10 connection attempts back
        /// to back, each with a 10000 argument. On the first success it sets the reconnect interval
        /// to 20 and starts the task.
        /// </summary>
        public bool TryToConnectDevice(RENTAREN_DEVICE_IP devIp)
        {
            m_devIp = devIp;
            int port = 0;
            Int32.TryParse(devIp.Port, out port);
            m_updateCommAgent.SetAddr(devIp.Id, devIp.Ip, port);
            for (int i = 0; i < 10; i++)
            {
                if (m_updateCommAgent.MakeConnection(10000))
                {
                    m_updateCommAgent.SetTimeOut_Reconnect_InternalTime(20);
                    m_updateCommAgent.StartTask();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// For a chip upgrade, the method first polls RecvDataXY twice. If either poll returns 1,
        /// it returns true without sending anything. Otherwise it sends "upgrade:&lt;size&gt;" (for
        /// example, "upgrade:1048576"), stops the task, and reconnects. For an FPGA upgrade, it
        /// sends "fpgaupgrade" and waits one second. Any other type, a failed send, or an exception
        /// gives false.
        /// </summary>
        public bool UpdateDeviceStartFlag(UpdateDeviceType updateType, int fileSize)
        {
            lock (m_lock)
            {
                string sendStr = "fpgaupgrade";
                string outStr = "";
                if (null != m_updateCommAgent)
                {
                    if (UpdateDeviceType._e_device_update_chip == updateType)
                    {  
                        sendStr = String.Format("upgrade:{0}", fileSize);
                        #region
                        try
                        {
                            bool readStatusFlag = false;
                            int timeLength = 0;
                            int i = 0;
                            for (i = 0; i < 2; i++)
                            {
                                System.Console.WriteLine("try to read status:{0}", i);
                                if (1 == m_updateCommAgent.RecvDataXY(1000))
                                {
                                    readStatusFlag = true;
                                    break;
                                }
                            }
                            if (!readStatusFlag)
                            {
                                System.Console.WriteLine("send chip update :{0}", sendStr);
                                if (m_updateCommAgent.SendDataCmdXY("upgrade", sendStr, ref outStr, 5000))
                                {
                                    System.Console.WriteLine("try to read chip resoponse data:time:{0} ,RecvLenth={1} ", i, timeLength);
                                    // The task is stopped and the link is made again, so later
                                    // data goes over a new connection. If all 20 reconnect
                                    // attempts fail, the method returns false with the task still
                                    // stopped.
                                    m_updateCommAgent.StopTask();
                                    System.Threading.Thread.Sleep(500);
                                    #region
                                    for (int j = 0; j < 20; j++)
                                    {
                                        System.Console.WriteLine("try to connection device data:{0}", j);
                                        if (m_updateCommAgent.MakeConnection(1500))
                                        {
                                            m_updateCommAgent.StartTask();
                                            System.Console.WriteLine("try to connection device data: OK");
                                            return true;
                                        }
                                        System.Threading.Thread.Sleep(1000);
                                    }
                                    return false;
                                    #endregion
                                }
                                return false;
                            }
                            return true;
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                        }

                        #endregion
                    }
                    else if (UpdateDeviceType._e_device_update_fpga == updateType)
                    {
                        #region 
                        sendStr = "fpgaupgrade";
                        try
                        {
                            if (m_updateCommAgent.SendDataCmdXY(sendStr, sendStr, ref outStr, 3000))
                            {
                                System.Threading.Thread.Sleep(1000);
                                return true;
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                        }
                        #endregion
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Call this after the data transfer. It takes no lock and ends both the agent task and the
        /// SDK connection.
        /// </summary>
        public void UpdateDeviceEndFlag()
        {
            m_updateCommAgent.StopTask();
             SeldeNexSDK.GetInst().SeldeNex_CloseConnection();
        }
        /// <summary>
        /// The whole buffer goes out in one SendDataXY call with arguments 10 and 3000, and the
        /// failure log refers to more than ten attempts. A null buffer throws at Length, the catch
        /// logs the error, and the method returns false.
        /// </summary>
        public bool UpdateDeviceFirmwareData(UpdateDeviceType updateType, UInt32 devId, byte[] UpdateData)
        {
            lock (m_lock)
            {
                if (null != m_updateCommAgent)
                {
                    try
                    {
                        string outStr = "";
                        // The whole buffer goes out in one SendDataXY call.
                        if (!m_updateCommAgent.SendDataXY(UpdateData, UpdateData.Length, ref outStr, 10, 3000))
                        {
                            System.Console.WriteLine("尝试超过10 次, 发送失败");
                            return false;
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Shared by UpdateDeviceStartFlag and UpdateDeviceFirmwareData, so a start command and a
        /// data send never run at the same time on the agent.
        /// </summary>
        private Object m_lock = new Object();
        public static UpdateFirmwareProxy m_inst = new UpdateFirmwareProxy();
        private RENTAREN_DEVICE_IP m_devIp = new RENTAREN_DEVICE_IP();
        /// <summary>
        /// This one agent is reused across every connect, reconnect and stop for the life of the
        /// singleton.
        /// </summary>
        private ActiveTaskThread m_updateCommAgent = new ActiveTaskThread(); 
    }
}
