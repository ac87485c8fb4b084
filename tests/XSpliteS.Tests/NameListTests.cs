/*
 * Loads the shipped NameList.xml, VSPos.ini and dev_list.xml through singleton managers and checks
 * lookups, copies and what a rename writes back. The managers come from GetInst, so state set in
 * one test stays for the next.
 */
using System.IO;
using XSpliteS.Model;
using XSpliteS.ModelDatas;
using Xunit;

namespace XSpliteS.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another, so two tests never change these
    /// singletons at once.
    /// </summary>
    [Collection("Global state")]
    public class NameListTests
    {
        [Fact]
        public void ShippedNameListLoads()
        {
            NamelistMangr mgr = NamelistMangr.GetInst();
            Assert.True(mgr.LoadFiles(System.IO.Path.Combine(TestData.ShippedDir, "NameList.xml")));
            SmartDevice dev = mgr.getChannelNameById(2, 0);
            Assert.NotNull(dev);
            Assert.Equal("Device2", dev.name);
            // every device id whose position is kept (1..30) has a name entry
            Assert.Equal("Input30", mgr.getChannelNameById(30, 0).channel0);
            // Id 31 is past the ids that have entries, so the lookup gives null instead of a
            // device.
            Assert.Null(mgr.getChannelNameById(31, 0));

            // a second load replaces the list, and a rename writes each device once
            string copy = TestData.CopyOfShipped("NameList.xml");
            Assert.True(mgr.LoadFiles(copy));
            Assert.True(mgr.LoadFiles(copy));
            // The file is read back after the rename. Finding 30 device elements means the two
            // loads did not double the list.
            mgr.updateChannelNametoFile(2, -1, "Renamed");
            System.Xml.XmlDocument saved = new System.Xml.XmlDocument();
            saved.Load(copy);
            Assert.Equal(30, saved.GetElementsByTagName("device").Count);
        }

        [Fact]
        public void OnlyDevicesWithASavedPositionHaveOne()
        {
            VisualElementPosManager positions = VisualElementPosManager.GetInst();
            positions.SetFileName(TestData.CopyOfShipped("VSPos.ini"));
            Vec2 pos = new Vec2();
            // GetPos fills pos through ref and returns whether a position was saved for that id.
            // Device 3 has none.
            Assert.True(positions.GetPos(2, ref pos));
            Assert.Equal(2500, pos.x);
            Assert.False(positions.GetPos(3, ref pos));
        }

        [Fact]
        public void ShippedDeviceListLoads()
        {
            SeldeNexModel model = SeldeNexModel.GetInst();
            model.SetDevLinkPath(Path.Combine(TestData.ShippedDir, "dev_link.xml"));
            Assert.True(model.loadDB(Path.Combine(TestData.ShippedDir, "dev_list.xml")));
            Assert.Equal(2, model.GetDeviceCount());
            RENTAREN_DEVICE_IP dev = null;
            Assert.True(model.GetDeviceIP(2, ref dev));
            Assert.Equal("127.0.0.1", dev.Ip);
            Assert.Equal("127.0.0.1", dev.UsbCardIP);
            Assert.NotEqual(SeldeNexModel.GetDevIPList()[0].Port, dev.Port);
            // No cascade link is set on load, so DevLink_NextDevId is 0.
            Assert.Equal(0u, dev.DevLink_NextDevId);
            // the copy that the dialogs get keeps the cascade link
            model.updateDevLink_NextDevId(1, 2);
            // GetDevIPAddr hands out a copy, and that copy must carry the link just set on device
            // 1.
            Assert.True(model.GetDevIPAddr(1, ref dev));
            Assert.Equal(2u, dev.DevLink_NextDevId);
            // GetCopy of an instance with only Id set leaves Ip null.
            Assert.Null(new RENTAREN_DEVICE_IP() { Id = 3 }.GetCopy().Ip);
            Assert.Equal(EnumDeviceMode.DeviceMode_MainDevice, SeldeNexSDK.GetInst().GetDeviceMode(2));
        }
    }
}
