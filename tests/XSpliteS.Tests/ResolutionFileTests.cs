/*
 * Checks the ResolutionFile singleton against the shipped StandResolution.ini and temp copies.
 * Lookups go by list index or by active width and height, and they hand back copies.
 * PIXEL_INFO.Transmit maps a SMART_RESOLUTIONEX timing onto a list entry, and ToResolution maps it
 * back. User entries added to a copy are written to that file, as a reload shows.
 */
using System.IO;
using XSpliteS.Model;
using Xunit;
using PIXEL_INFO = XSpliteS.Model.ResolutionFile.PIXEL_INFO;

namespace XSpliteS.Tests
{
    /// <summary>
    /// This class shares the collection with the other singleton tests, so no two of them load
    /// different files at once.
    /// </summary>
    [Collection("Global state")]
    public class ResolutionFileTests
    {
        [Fact]
        public void ShippedListIsFoundByIdAndBySize()
        {
            ResolutionFile file = ResolutionFile.GetInst();
            file.LoadIniFile(Path.Combine(TestData.ShippedDir, "StandResolution.ini"));
            // The list has at least 12 entries, so index 11 below exists.
            Assert.True(file.GetResolutionList().Count >= 12);

            PIXEL_INFO pixel = null;
            Assert.True(file.GetResolutionById(11, ref pixel));
            Assert.Equal(1920, pixel.DE_LENGTH);
            Assert.Equal(1080, pixel.DE_HEIGHT);
            Assert.Equal(2200, pixel.PIXELREATE);
            Assert.Equal(1125, pixel.LINERATE);
            Assert.Equal("1920X1080@60Hz", pixel.Name);
            // a copy: editing it leaves the list alone
            pixel.DE_LENGTH = 1;
            // Id 11 is also index 11 in the list, and it still holds 1920.
            Assert.Equal(1920, file.GetResolutionList()[11].DE_LENGTH);

            Assert.True(file.GetResolutionById(1280, 720, ref pixel));
            Assert.Equal(1650, pixel.PIXELREATE);
            // Valid ids run from 0 to Count - 1, so Count and -1 both fail.
            Assert.False(file.GetResolutionById(file.GetResolutionList().Count, ref pixel));
            Assert.False(file.GetResolutionById(-1, ref pixel));
            Assert.False(file.GetResolutionById(123, 45, ref pixel));
        }

        [Fact]
        public void TransmitMapsTheDeviceTiming()
        {
            // The list is loaded first because the Id expected below is that list's 1920x1080
            // entry.
            ResolutionFile.GetInst().LoadIniFile(Path.Combine(TestData.ShippedDir, "StandResolution.ini"));
            SMART_RESOLUTIONEX res = new SMART_RESOLUTIONEX()
            {
                act_hsize = 1920, act_vsize = 1080, total_hsize = 2200, total_vsize = 1125, h_frontporch = 88,
                v_frontporch = 4, hsync_width = 44, vsync_width = 5, h_polarity = 1, v_polarity = 0, refresh_rate = 50
            };
            PIXEL_INFO pixel = new PIXEL_INFO();
            pixel.Transmit(res);
            Assert.Equal(11, pixel.Id);
            Assert.Equal(2200, pixel.PIXELREATE);
            Assert.Equal(88, pixel.H_FrontPorch);
            Assert.Equal(5, pixel.VSYNCWIDTH);
            Assert.Equal(0, pixel.VPOLARITY);
            Assert.Equal(50, pixel.RefreshRate);
            // The round trip gives back a value equal to res.
            Assert.Equal(res, pixel.ToResolution());

            res.act_hsize = 1000;
            pixel.Transmit(res);
            // With a 1000-pixel active width no entry matches, and Id becomes -1.
            Assert.Equal(-1, pixel.Id);
        }

        [Fact]
        public void UserResolutionIsSavedAndRemoved()
        {
            // A copy is used because adding and removing write to the file.
            string ini = TestData.CopyOfShipped("StandResolution.ini");
            ResolutionFile file = ResolutionFile.GetInst();
            file.LoadIniFile(ini);
            int count = file.GetResolutionList().Count;
            // Shipped entry 11 cannot be removed.
            Assert.False(file.RemoveResolution(11));

            PIXEL_INFO pixel = new PIXEL_INFO() { DE_LENGTH = 3840, DE_HEIGHT = 1080, PIXELREATE = 4000, LINERATE = 1125, RefreshRate = 30 };
            file.AddResolution(pixel);
            file.AddResolution(new PIXEL_INFO() { DE_LENGTH = 100, DE_HEIGHT = 100, Name = "tiny" });

            // Reloading from the file shows that both added entries were saved.
            file.LoadIniFile(ini);
            Assert.Equal(count + 2, file.GetResolutionList().Count);
            Assert.True(file.GetResolutionById(3840, 1080, ref pixel));
            // The new entry gets the next id after the shipped ones, which equals the old count.
            Assert.Equal(count, pixel.Id);
            // With no Name given, the name is built from width, height and refresh rate: 3840,
            // 1080 and 30 give "3840X1080@30Hz".
            Assert.Equal("3840X1080@30Hz", pixel.Name);
            Assert.True(pixel.UserDefined);

            Assert.True(file.RemoveResolution(count));
            file.LoadIniFile(ini);
            Assert.Equal(count + 1, file.GetResolutionList().Count);
            // Removing id count moves "tiny" down into that slot.
            Assert.Equal("tiny", file.GetResolutionList()[count].Name);
            Assert.Equal(1920, file.GetResolutionList()[11].DE_LENGTH);
        }

        [Fact]
        public void MissingFileGivesEmptyList()
        {
            ResolutionFile.GetInst().LoadIniFile(Path.Combine(TestData.TempDir(), "none.ini"));
            Assert.Empty(ResolutionFile.GetInst().GetResolutionList());
        }
    }
}
