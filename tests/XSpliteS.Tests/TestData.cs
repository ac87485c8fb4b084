using System;
using System.IO;

namespace XSpliteS.Tests
{
    /// <summary>
    /// The program's shipped Data folder (copied next to the tests) and scratch folders.
    /// </summary>
    static class TestData
    {
        public static string ShippedDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); }
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "xsplites-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string CopyOfShipped(string name)
        {
            string dst = Path.Combine(TempDir(), name);
            File.Copy(Path.Combine(ShippedDir, name), dst);
            return dst;
        }
    }
}
