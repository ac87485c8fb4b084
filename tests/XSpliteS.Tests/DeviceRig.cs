using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SplicerStandIn;
using XSpliteS.Commun;
using XSpliteS.Model;

namespace XSpliteS.Tests
{
    /// <summary>
    /// Stand-in devices on free loopback ports, a Data folder that names them, and the program's
    /// device list loaded from it (SeldeNexModel.loadDB), as App does at start.
    /// </summary>
    sealed class DeviceRig : IDisposable
    {
        public readonly List<SplicerDevice> Devices = new List<SplicerDevice>();
        public readonly List<StandInServer> Servers = new List<StandInServer>();
        public readonly string DevListPath;
        public SeldeNexSDK Sdk { get { return SeldeNexSDK.GetInst(); } }

        public DeviceRig(int count, bool connect = true)
        {
            // Data, and so every XML file written below, lives under whatever folder
            // TestData.TempDir() returns.
            Global.App_path = TestData.TempDir();
            string data = Path.Combine(Global.App_path, "Data");
            Directory.CreateDirectory(data);
            StringBuilder list = new StringBuilder("<dev_list>");
            StringBuilder links = new StringBuilder("<dev_list>");
            StringBuilder names = new StringBuilder("<devices>");
            for (int i = 1; i <= count; i++)
            {
                SplicerDevice device = new SplicerDevice();
                StandInServer server = new StandInServer(device.Handle);
                // Port 0 makes the listener pick a free port, which server.Port then reports for
                // dev_list.xml.
                server.Start("127.0.0.1", 0);
                // A sip request moves this device's listener through StandInServer.Move; when that
                // fails, the device answers err 1 and keeps its old address.
                device.Listen = server.Move;
                Devices.Add(device);
                Servers.Add(server);
                // Device i in the XML is Devices[i - 1] and Servers[i - 1], so devId 1 is always
                // Devices[0].
                list.AppendFormat("<dev Id=\"{0}\" Ip=\"127.0.0.1\" Port=\"{1}\" Name=\"Device{0}\" Status=\"0\" UsbCardIP=\"127.0.0.1\" UsbCardPort=\"0\" DevMode=\"0\" />", i, server.Port);
                links.AppendFormat("<dev Id=\"{0}\" DevLinkNextDevId=\"0\" />", i);
                names.AppendFormat("<device Id=\"{0}\" name=\"Device{0}\" channel0=\"In{0}\" channel1=\"Cas{0}\" />", i);
            }
            DevListPath = Path.Combine(data, "dev_list.xml");
            File.WriteAllText(DevListPath, list.Append("</dev_list>").ToString());
            File.WriteAllText(Path.Combine(data, "dev_link.xml"), links.Append("</dev_list>").ToString());
            File.WriteAllText(Path.Combine(data, "NameList.xml"), names.Append("</devices>").ToString());

            NamelistMangr.GetInst().LoadFiles(Path.Combine(data, "NameList.xml"));
            SeldeNexModel model = SeldeNexModel.GetInst();
            model.SetDevLinkPath(Path.Combine(data, "dev_link.xml"));
            model.loadDB(DevListPath);
            Sdk.SeldeNex_ResetAllDevices();
            // With connect false, the device list is loaded but nothing is connected, so a test
            // can make the first connection itself.
            if (connect)
            {
                Sdk.SeldeNex_Connection();
            }
        }

        public void Dispose()
        {
            DevicesKeepAliveTool.GetInst().StopTask();
            DevicesKeepAliveTool.GetInst().EnableHeartbeat(false);
            Sdk.SeldeNex_CloseConnection();
            foreach (StandInServer server in Servers)
            {
                // StandInServer.Stop also closes every connection that is still open on the device
                // side.
                server.Stop();
            }
        }
    }
}
