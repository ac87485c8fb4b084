/*
 * Exercises ReadIniData and WriteStringData on a temp copy of the shipped global.ini, a UTF-16
 * file, a missing file and an over-long value. Reads take section, key, default and path, and
 * writes return nonzero on success, as the asserts check.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace XSpliteS.Tests
{
    /// <summary>
    /// This class has no Collection attribute, so xUnit may run it alongside other classes. Each
    /// test works on its own file in a fresh temp folder.
    /// </summary>
    public class IniFileTests
    {
        [Fact]
        public void ShippedGlobalIniIsReadAndWritten()
        {
            // A temp copy is used because the writes below change the file.
            string ini = TestData.CopyOfShipped("global.ini");
            Assert.Equal("English", UtilityDll.ReadIniData("setting", "lang", "x", ini));
            // Lowercase "autoconnect" here and "AutoConnect" at the end both find their values, so
            // section names match regardless of case.
            Assert.Equal("20", UtilityDll.ReadIniData("autoconnect", "TIME_INTERVAL", "x", ini));
            Assert.Equal("dflt", UtilityDll.ReadIniData("setting", "nokey", "dflt", ini));
            Assert.Equal("dflt", UtilityDll.ReadIniData("nosection", "lang", "dflt", ini));

            Assert.NotEqual(0, UtilityDll.WriteStringData("setting", "lang", "Chinese", ini));
            Assert.NotEqual(0, UtilityDll.WriteStringData("setting", "extra", "1", ini));
            Assert.NotEqual(0, UtilityDll.WriteStringData("newsect", "k", " v ", ini));
            Assert.Equal("Chinese", UtilityDll.ReadIniData("setting", "lang", "x", ini));
            Assert.Equal("1", UtilityDll.ReadIniData("setting", "extra", "x", ini));
            // " v " was written but "v" reads back, so surrounding spaces do not survive.
            Assert.Equal("v", UtilityDll.ReadIniData("newsect", "k", "x", ini));
            // the rest of the file stays
            Assert.Equal("LCD-55", UtilityDll.ReadIniData("manufacturer_model", "Models", "x", ini));
            Assert.Equal("5", UtilityDll.ReadIniData("AutoConnect", "try_to_time", "x", ini));
        }

        [Fact]
        public void Utf16FileKeepsItsEncoding()
        {
            string ini = Path.Combine(TestData.TempDir(), "lang.txt");
            // UnicodeEncoding(false, true) writes little-endian UTF-16 with the byte order mark FF
            // FE.
            File.WriteAllText(ini, "[Main]\r\ntitle = 视频墙\r\n", new UnicodeEncoding(false, true));
            // The section and key differ in case from the file and still match.
            Assert.Equal("视频墙", UtilityDll.ReadIniData("main", "Title", "", ini));
            UtilityDll.WriteStringData("Main", "title", "拼接", ini);
            byte[] raw = File.ReadAllBytes(ini);
            // The mark is still there after the write, so the file was not rewritten in another
            // encoding.
            Assert.Equal(0xFF, raw[0]);
            Assert.Equal(0xFE, raw[1]);
            Assert.Equal("拼接", UtilityDll.ReadIniData("Main", "title", "", ini));
        }

        [Fact]
        public void MissingFileGivesEmptyAndIsNotCreated()
        {
            string ini = Path.Combine(TestData.TempDir(), "absent.ini");
            // A missing file gives "" rather than the default "English".
            Assert.Equal("", UtilityDll.ReadIniData("setting", "lang", "English", ini));
            Assert.Equal(0, UtilityDll.WriteStringData("setting", "lang", "x", ini));
            Assert.False(File.Exists(ini));
        }

        [Fact]
        public void LongValueIsCutToTheBuffer()
        {
            string ini = Path.Combine(TestData.TempDir(), "long.ini");
            File.WriteAllText(ini, "[s]\nk=" + new string('a', 2000) + "\n");
            // 2000 characters are stored, but only the first 1023 come back.
            Assert.Equal(1023, UtilityDll.ReadIniData("s", "k", "", ini).Length);
        }
    }
}
