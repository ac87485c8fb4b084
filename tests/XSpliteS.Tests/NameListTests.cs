using Xunit;

namespace XSpliteS.Tests
{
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
    }
}
