using Xunit;

// The tests share the loopback adapter and the console, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorvodor.Tests
{
    using System;
    using System.IO;
    using Dorvodor.Rp1210Api;

    /// <summary>
    /// The copy of the Windows folder that stubs/with-windows makes, with the loopback vendor.
    /// </summary>
    internal static class WindowsFolder
    {
        /// <summary>
        /// Writes a vendor INI file into the Windows folder, or deletes it when strText is null.
        /// </summary>
        public static void WriteIni(string strVendor, string strText)
        {
            string strPath = Path.Combine(Environment.GetEnvironmentVariable("windir"), strVendor + ".ini");
            if (strText == null)
            {
                File.Delete(strPath);
            }
            else
            {
                File.WriteAllText(strPath, strText);
            }
        }

        /// <summary>
        /// Returns the loopback vendor with its driver loaded.
        /// </summary>
        public static VendorAPI InitializedLoopback()
        {
            VendorAPI vendor = new VendorAPI("loopback");
            Assert.Equal(RP1210ErrorCodes.NO_ERRORS, vendor.Initialize());
            return vendor;
        }
    }
}
