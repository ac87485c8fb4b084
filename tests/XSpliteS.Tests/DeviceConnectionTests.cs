/*
 * Tests the connection, mode, cascade, keep-alive, temperature log and network paths of
 * SeldeNexSDK and SeldeNexModel against a DeviceRig. In the rig, Devices[i] and Servers[i] belong
 * to device id i + 1. A test changes a device on the rig, runs the SDK calls that reach it, and
 * checks the SDK caches, the model's records and the Global flags. The caches are refilled by
 * SeldeNex_AllDevicesRealDataAsync after SeldeNex_ResetAllDevices. A stopped server makes calls to
 * its device fail, and a closed connection is not reopened by a query.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using XSpliteS.Commun;
using XSpliteS.Model;
using Xunit;

namespace XSpliteS.Tests
{
    [Collection("Global state")]
    public class DeviceConnectionTests
    {
        [Fact]
        public void DevicesConnectAndAreReadBack()
        {
            using (DeviceRig rig = new DeviceRig(2, false))
            {
                // Index 1 is device 2: mode 3 reads back as Slave_GetLocal_TransferCascade, and
                // the input settings read back through GetDeviceInputChannelById.
                rig.Devices[1].Mode = 3;
                rig.Devices[1].InputValid = false;
                rig.Devices[1].InputType = "NET";
                Assert.True(rig.Sdk.SeldeNex_Connection());
                Assert.True(Global.devsStatus_isNormal);
                // The reset empties the caches, and the read that follows fills them again from
                // every device.
                rig.Sdk.SeldeNex_ResetAllDevices();
                Assert.True(rig.Sdk.SeldeNex_AllDevicesRealDataAsync());

                Assert.Equal(EnumDeviceMode.DeviceMode_MainDevice, rig.Sdk.GetDeviceMode(1));
                Assert.Equal(EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferCascade, rig.Sdk.GetDeviceMode(2));
                // Index 1 of GetDevIPList is device 2; its record also holds the mode read back.
                Assert.Equal(3, SeldeNexModel.GetDevIPList()[1].deviceMode);
                Assert.Equal(EnumDeviceMode.DeviceMode_Unknown, rig.Sdk.GetDeviceMode(0));

                SMART_INPUT_CHANNEL input = new SMART_INPUT_CHANNEL();
                Assert.True(SeldeNexModel.GetInst().GetDeviceInputChannelById(2, ref input));
                Assert.False(input.bValid);
                Assert.Equal("NET", input.type);
                Assert.True(SeldeNexModel.GetInst().GetDeviceInputChannelById(1, ref input));
                Assert.True(input.bValid);
                // Device 1's input is valid and 1920 wide.
                Assert.Equal(1920u, input.resH);

                uint h = 0, v = 0;
                // Changed after the read; SeldeNex_GetInputChannelRes asks the device again, so it
                // gets 1280 rather than the cached 1920, and v stays at 1080.
                rig.Devices[0].InputResH = 1280;
                Assert.True(rig.Sdk.SeldeNex_GetInputChannelRes(1, ref h, ref v));
                Assert.Equal(1280u, h);
                Assert.Equal(1080u, v);
            }
        }

        [Fact]
        public void DeviceDownMakesConnectionFalseAndCommandsFailAtOnce()
        {
            using (DeviceRig rig = new DeviceRig(2, false))
            {
                rig.Servers[1].Stop();
                // One device down is enough to make the whole connection false, while device 1
                // still answers below.
                Assert.False(rig.Sdk.SeldeNex_Connection());
                EnumDeviceMode mode = EnumDeviceMode.DeviceMode_Unknown;
                Assert.True(rig.Sdk.SeldeNex_QueryDeviceMode(1, ref mode));
                Assert.False(rig.Sdk.SeldeNex_QueryDeviceMode(2, ref mode));
                Assert.False(rig.Sdk.SeldeNex_AllDevicesRealDataAsync());

                // Once device 1's connection is closed, a query to it fails.
                rig.Sdk.SeldeNex_CloseConnection(1);
                Assert.False(rig.Sdk.SeldeNex_QueryDeviceMode(1, ref mode));
            }
        }

        [Fact]
        public void ModeSetIsQueriedBackAndSaved()
        {
            using (DeviceRig rig = new DeviceRig(2))
            {
                // Mode 2 is accepted; Unknown and NoCascade are refused, and the device keeps 2.
                Assert.True(rig.Sdk.SeldeNex_SetDeviceMode(2, EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal));
                Assert.False(rig.Sdk.SeldeNex_SetDeviceMode(2, EnumDeviceMode.DeviceMode_Unknown));
                Assert.False(rig.Sdk.SeldeNex_SetDeviceMode(2, EnumDeviceMode.DeviceMode_NoCascade));
                Assert.Equal(2, rig.Devices[1].Mode);

                // UpdateDeviceMode changes only the local copy: the query asks the device and
                // still gets 2.
                rig.Sdk.UpdateDeviceMode(2, EnumDeviceMode.DeviceMode_MainDevice);
                EnumDeviceMode mode = EnumDeviceMode.DeviceMode_Unknown;
                Assert.True(rig.Sdk.SeldeNex_QueryDeviceMode(2, ref mode));
                Assert.Equal(EnumDeviceMode.DeviceMode_Slave_GetCascade_TransferLocal, mode);

                // After that query, saveDB writes mode 2 into the device list file, not the 0 that
                // UpdateDeviceMode set.
                SeldeNexModel.GetInst().saveDB();
                Assert.Contains("DevMode=\"2\"", File.ReadAllText(rig.DevListPath));
            }
        }

        [Fact]
        public void CascadeListStartsAtItsHead()
        {
            using (DeviceRig rig = new DeviceRig(3))
            {
                SeldeNexModel model = SeldeNexModel.GetInst();
                // The list starts as [9] and is replaced, not appended to: an unlinked device
                // gives only itself.
                List<uint> list = new List<uint>() { 9 };
                Assert.True(rig.Sdk.GetLinedDevicesList(2, ref list));
                Assert.Equal(new List<uint>() { 2 }, list);

                model.updateDevLink_NextDevId(3, 1);
                model.updateDevLink_NextDevId(1, 2);
                Assert.True(rig.Sdk.GetLinedDevicesList(2, ref list));
                // With the links 3 to 1 and 1 to 2, asking from the tail 2 walks back to the head
                // 3 and returns the chain from there.
                Assert.Equal(new List<uint>() { 3, 1, 2 }, list);

                rig.Sdk.UpdateDeviceMode(3, EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferLocal);
                EnumDeviceMode mode = EnumDeviceMode.DeviceMode_Unknown;
                // Device 2's cascade mode is the mode of its head, device 3.
                Assert.True(rig.Sdk.getDeviceCascadeMode(2, ref mode));
                Assert.Equal(EnumDeviceMode.DeviceMode_Slave_GetLocal_TransferLocal, mode);

                // a loop stops on the repeat
                model.updateDevLink_NextDevId(2, 3);
                // With the loop 1 to 2 to 3 to 1, walking back from 1 meets 3, then 2, then 1
                // again, so 2 is taken as the head and the list is 2, 3, 1.
                Assert.True(rig.Sdk.GetLinedDevicesList(1, ref list));
                Assert.Equal(new List<uint>() { 2, 3, 1 }, list);
                // Id 7 has no device.
                Assert.False(rig.Sdk.GetLinedDevicesList(7, ref list));
            }
        }

        [Fact]
        public void KeepAliveReportsDropAndReturn()
        {
            using (DeviceRig rig = new DeviceRig(1))
            {
                List<string> events = new List<string>();
                AutoResetEvent got = new AutoResetEvent(false);
                // Each event is logged as "devId:status:changed"; the asserts show status true
                // while the device answers, and changed true when its input changed.
                DeviceStatusEventHandler handler = (sender, status, changed) =>
                {
                    lock (events) { events.Add(((ActiveTaskThread)sender).DevId + ":" + status + ":" + changed); }
                    got.Set();
                };
                Global.bEnableAutoConnect = true;
                Global.time_interval = 1;
                Global.try_to_time = 0;
                // The input list is read first, so the keep-alive checks have a cached state to
                // compare against.
                rig.Sdk.SeldeNex_AllInputList();
                rig.Sdk.KeepAliveDevices(handler);
                // With nothing changed, no event arrives within 1.5 seconds.
                Assert.False(got.WaitOne(1500));

                rig.Devices[0].InputValid = false;
                Assert.True(got.WaitOne(5000));
                Assert.Equal("1:True:True", events[0]);
                // The event also updated the cached input to invalid.
                Assert.False(rig.Sdk.m_smartInputChannelList[0].bValid);

                rig.Servers[0].Stop();
                Assert.True(got.WaitOne(5000));
                // The stopped server shows as "1:False:False".
                Assert.Equal("1:False:False", events[1]);

                // off: no probes, no events
                Assert.True(DevicesKeepAliveTool.GetInst().EnableHeartbeat(false));
                rig.Servers[0].Start("127.0.0.1", rig.Servers[0].Port);
                // The device is back, but with the heartbeat off nothing reports it.
                Assert.False(got.WaitOne(2500), string.Join(" ", events));

                DevicesKeepAliveTool.GetInst().EnableHeartbeat(true);
                Assert.True(got.WaitOne(5000));
                // Turned back on, the return is reported, and the link answers again.
                Assert.Equal("1:True:False", events[2]);
                EnumDeviceMode mode = EnumDeviceMode.DeviceMode_Unknown;
                Assert.True(rig.Sdk.SeldeNex_QueryDeviceMode(1, ref mode));

                // unwatched: the link stays, no more events
                DevicesKeepAliveTool.GetInst().removeActiveTaskById(1);
                rig.Devices[0].InputValid = true;
                // The input changes, but device 1 is no longer watched, so no event comes; the
                // query below shows the link is still open.
                Assert.False(got.WaitOne(2500));
                Assert.True(rig.Sdk.SeldeNex_QueryDeviceMode(1, ref mode));
                // Set back, because Global is shared with the other tests in the collection.
                Global.bEnableAutoConnect = false;
            }
        }

        [Fact]
        public void TemperatureHistoryIsWrittenAfterAFailedWrite()
        {
            SmartkateTemprature temp = new SmartkateTemprature() { devId = 1, temprature = 41.5 };
            Global.App_path = TestData.TempDir();
            // no Data folder yet: that write fails, on another thread
            bool first = true;
            Thread writer = new Thread(() => first = SeldeNexModel.QueryDeviceTempratureAndSaveToFile(temp));
            writer.Start();
            writer.Join();
            // The failed write returns false rather than throwing, and it leaves nothing behind
            // that stops the next call.
            Assert.False(first);
            Directory.CreateDirectory(Path.Combine(Global.App_path, "Data"));
            Assert.True(SeldeNexModel.QueryDeviceTempratureAndSaveToFile(temp));
            // Once the Data folder exists, the write on this thread succeeds and creates
            // history.temp.
            Assert.True(File.Exists(Path.Combine(Global.App_path, "Data", "history.temp")));
        }

        [Fact]
        public void VersionsStatusAndNetworkSettings()
        {
            using (DeviceRig rig = new DeviceRig(2))
            {
                rig.Devices[1].Version = "V2.3.4";
                Assert.True(SeldeNexModel.GetInst().QueryDevicesVersion());
                var list = SeldeNexModel.GetInst().GetDeviceInputList();
                Assert.Equal(2, list.Count);
                // Device 2's version becomes the Name of the first child under its entry in the
                // input list.
                Assert.Equal("V2.3.4", list[1].Childs[0].Name);

                SeldeNexIP ip = new SeldeNexIP();
                Assert.True(rig.Sdk.SeldeNex_getIPAddr(1, ref ip));
                Assert.Equal("00-0C-50-A8-01-14", ip.mac);
                ip.ip = "127.0.0.9";
                // Each part is a decimal number that comes back as two hex digits, so 255 becomes
                // FF, as the MAC read back shows.
                ip.mac = "0-12-80-168-1-255";
                ip.port = "5000";
                Assert.True(rig.Sdk.SeldeNex_SetIPAddr(1, ip));
                SeldeNexIP back = new SeldeNexIP();
                Assert.True(rig.Sdk.SeldeNex_getIPAddr(1, ref back));
                Assert.Equal("127.0.0.9", back.IP);
                Assert.Equal("00-0C-50-A8-01-FF", back.MAC);
                Assert.Equal("5000", back.port);
                // ModifyDeviceIP's caller saves the new address, the link drops, Connect finds it
                SeldeNexModel.GetInst().setIPandPort(1, "127.0.0.9", 5000);
                rig.Sdk.SeldeNex_CloseConnectionById(1);
                Assert.True(rig.Sdk.SeldeNex_Connection());

                // All devices are normal here; next, device 2 reports FPGA updating.
                Assert.True(SeldeNexModel.GetInst().GetDeviceStatus());
                rig.Devices[1].Status = (int)DEVICE_STATUS.DEVICE_STATUS_FPGA_UPDATING;
                // The connection still succeeds, but devsStatus_isNormal and GetDeviceStatus both
                // turn false.
                Assert.True(rig.Sdk.SeldeNex_Connection());
                Assert.False(Global.devsStatus_isNormal);
                Assert.False(SeldeNexModel.GetInst().GetDeviceStatus());
                DEVICE_STATUS status = DEVICE_STATUS.DEVICE_STATUS_NORMAL;
                Assert.True(SeldeNexModel.GetInst().GetDeviceStatusById(2, ref status));
                // By id, device 2 reports its own 0x04 bit.
                Assert.Equal(DEVICE_STATUS.DEVICE_STATUS_FPGA_UPDATING, status);
                rig.Devices[1].Status = 0;
            }
        }
    }
}
