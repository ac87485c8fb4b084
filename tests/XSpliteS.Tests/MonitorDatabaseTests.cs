/*
 * Checks the monitor database round trip in a fresh temporary app folder. The shipped monitors.xml
 * is copied in, the standard resolution table is loaded and the dropdown selection is set through
 * globals. The selection is resolved before and after a new model is added. The added entry is
 * then looked up, along with its derived width and a field-by-field copy. A second test checks
 * that the local address list holds only non-loopback IPv4 dotted quads. It also checks that the
 * loopback address gives an all-zero MAC string.
 */
using System.IO;
using System.Net;
using XSpliteS.Commun;
using XSpliteS.Model;
using Xunit;

namespace XSpliteS.Tests
{
    [Collection("Global state")]
    public class MonitorDatabaseTests
    {
        [Fact]
        public void AddedModelIsSavedAndLoadedBack()
        {
            Global.App_path = TestData.TempDir();
            Directory.CreateDirectory(Path.Combine(Global.App_path, "Data"));
            File.Copy(Path.Combine(TestData.ShippedDir, "monitors.xml"), Path.Combine(Global.App_path, "Data", "monitors.xml"));
            ResolutionFile.GetInst().LoadIniFile(Path.Combine(TestData.ShippedDir, "StandResolution.ini"));
            // These globals are the selection that GetSelectedFacturerAndModel resolves against
            // the loaded database.
            Global.dropdownResolutionId = 11;
            Global.dropdownManufacturer_name = "Generic";
            Global.dropdownModel_name = "LCD-46";

            MonitorDatabase db = MonitorDatabase.getInstance();
            db.loadMonitorDatabase();
            cls_monitors selected = new cls_monitors();
            Assert.True(db.GetSelectedFacturerAndModel(ref selected));
            // LCD-46 is only added below, so at this point the selection resolves to LCD-55
            // instead.
            Assert.Equal("LCD-55", selected.model);

            MonitorEntry entry = new MonitorEntry()
            {
                manufacturer = "Generic", model = "LCD-46", resolutionWidth = 1920, resolutionHeight = 1080,
                refreshRate = 60, DotPitch = 0.53, bezelLeft = 2.5, bezelRight = 2.5, bezelTop = 1, bezelBottom = 1
            };
            db.addToDatabase(entry);

            // Reloading from disk proves that addToDatabase wrote the entry to monitors.xml rather
            // than only keeping it in memory.
            db.loadMonitorDatabase();
            Assert.True(db.GetSelectedFacturerAndModel(ref selected));
            Assert.Equal("LCD-46", selected.model);
            MonitorEntry found = db.lookupMonitorEntry("Generic", "LCD-46");
            Assert.NotNull(found);
            // Width comes from resolution width times dot pitch: 1920 × 0.53 = 1017.6, compared to
            // 2 decimals.
            Assert.Equal(1017.6, found.screenWidth, 2);
            Assert.Equal(2.5, found.bezelLeft, 2);
            Assert.Equal(0.53, found.DotPitch, 2);
            MonitorEntry copy = new MonitorEntry();
            // copyMonitorDetails takes the destination and source as arguments, so here it is
            // called on the destination itself.
            copy.copyMonitorDetails(copy, found);
            Assert.Equal(0.53, copy.DotPitch, 2);
            Assert.Null(db.lookupMonitorEntry("Generic", "none"));
            Assert.True(MonitorUtility.getInstance().LoadMonitorsFiles(Path.Combine(Global.App_path, "Data", "monitors.xml")));
            // a fraction as a full-precision double prints it
            Assert.Equal(1017.6, UtilityDll.MyDoubleParse("1017.6000000000001"), 9);
        }

        [Fact]
        public void LocalAddressesAreIPv4Only()
        {
            foreach (string ip in NativeFunc.GetLocalIPAddress())
            {
                IPAddress addr = IPAddress.Parse(ip);
                Assert.Equal(System.Net.Sockets.AddressFamily.InterNetwork, addr.AddressFamily);
                Assert.False(IPAddress.IsLoopback(addr));
                Assert.Equal(4, ip.Split('.').Length);
            }
            // Asking for the loopback address gives the all-zero MAC string rather than a real
            // adapter's address.
            Assert.Equal("00:00:00:00:00:00", NativeFunc.GetMacAddress("127.0.0.1"));
        }
    }
}
