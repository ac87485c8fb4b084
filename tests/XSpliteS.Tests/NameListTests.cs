using System.IO;
using XSpliteS.Model;
using Xunit;

namespace XSpliteS.Tests
{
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
            Assert.Null(mgr.getChannelNameById(9, 0));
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
            Assert.Equal(0u, dev.DevLink_NextDevId);
            Assert.Equal(EnumDeviceMode.DeviceMode_MainDevice, SeldeNexSDK.GetInst().GetDeviceMode(2));
        }
    }
}
