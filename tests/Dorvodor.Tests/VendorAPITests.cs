/*
 * Checks how VendorAPI reads a vendor INI from the Windows folder, writes debug settings back into
 * it, and loads the vendor's driver. Tests write INI files and copy driver files under the windir
 * folder through WindowsFolder, then build a VendorAPI by vendor name and check its properties,
 * LastError and the result of Initialize. Those files stay on disk, so each test writes its own
 * vendor name.
 */
namespace Dorvodor.Tests
{
    using System.IO;
    using System.Linq;
    using System.Text;
    using Dorvodor.Rp1210Api;
    using Xunit;

    /// <summary>
    /// Tests of a vendor: its INI file, its debug settings and loading its driver.
    /// </summary>
    public class VendorAPITests
    {
        /// <summary>
        /// A vendor INI with all its keys.
        /// </summary>
        private const string FULL_INI = "[VendorInformation]\nName=Test\nDevices=1\nProtocols=1\n[ProtocolInformation1]\nProtocolString=J1939\nDevices=1\n";

        /// <summary>
        /// The loopback INI gives the vendor, its devices and their protocols.
        /// </summary>
        [Fact]
        public void ReadsVendorIni()
        {
            // The name is given in capitals with its extension, yet the loopback INI is still
            // found and read without error.
            VendorAPI vendor = new VendorAPI(@"LOOPBACK.INI");

            Assert.Equal(RP1210ErrorCodes.NO_ERRORS, vendor.LastError);
            Assert.Equal("Loopback Adapter", vendor.VendorName);
            Assert.Equal(Implementations.RP1210C, vendor.Rp1210Implementation);
            Assert.Equal("1.0", vendor.Version);
            Assert.Equal("n/a", vendor.AutoDetect);
            Assert.Equal(1, vendor.RtsCtsSessions);
            Device[] devices = vendor.GetSupportedDevicesList();
            // Devices come in INI order. Device 1 supports both protocols and device 2 only J1939,
            // so J1939 counts two devices and J1708 one.
            Assert.Equal(new ushort[] { 1, 2 }, devices.Select(device => device.DeviceID));
            Assert.Equal("Loopback device 2", devices[1].Description);
            Assert.Equal(new[] { Protocols.J1939, Protocols.J1708 }, devices[0].GetSupportedProtocolsList().Select(protocol => protocol.ProtocolType));
            Assert.Equal(new[] { "J1939" }, devices[1].GetSupportedProtocolsList().Select(protocol => protocol.ProtocolString));
            Protocol[] protocols = vendor.GetSupportedProtocolsList();
            Assert.Equal(new[] { "SAE J1939 Protocol", "SAE J1708 Protocol" }, protocols.Select(protocol => protocol.Description));
            Assert.Equal(new[] { 2, 1 }, protocols.Select(protocol => protocol.NumberOfSupportedDevices));

            // RemoveDevice takes an index. Index 2 is past the two devices and changes nothing,
            // and index 0 then removes device 1, leaving device 2.
            vendor.RemoveDevice(2);
            vendor.RemoveDevice(0);
            // RemoveProtocol takes the Protocol object, here J1708.
            vendor.RemoveProtocol(protocols[1]);
            Assert.Equal(2, Assert.Single(vendor.GetSupportedDevicesList()).DeviceID);
            Assert.Equal(Protocols.J1939, Assert.Single(vendor.GetSupportedProtocolsList()).ProtocolType);
        }

        /// <summary>
        /// A missing INI, or one without Devices or Protocols, leaves the vendor with no devices.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("[VendorInformation]\nName=Test\nProtocols=1\n")]
        [InlineData("[VendorInformation]\nName=Test\nDevices=1\n")]
        public void ReportsIncompleteVendorIni(string strIni)
        {
            // A null text deletes the INI, which covers a missing file.
            WindowsFolder.WriteIni("incomplete", strIni);

            VendorAPI vendor = new VendorAPI("incomplete");

            Assert.Equal(RP1210ErrorCodes.API_INI_FILE_NOT_FOUND, vendor.LastError);
            Assert.Empty(vendor.GetSupportedDevicesList());
            Assert.Empty(vendor.GetSupportedProtocolsList());
        }

        /// <summary>
        /// Debug settings are written to the INI and read back, but only where the INI has a
        /// DebugLevel, and the interpacket delay only where it has one.
        /// </summary>
        [Fact]
        public void WritesDebugSettings()
        {
            // This INI has DebugLevel and RTSCTSInterPacketDelay keys, which the setters need
            // before they will write.
            WindowsFolder.WriteIni("debug", FULL_INI.Replace("Protocols=1\n", "Protocols=1\nDebugLevel=1\nDebugRxFilter=1\nRTSCTSInterPacketDelay=0\n"));
            VendorAPI vendor = new VendorAPI("debug");
            vendor.DebugFile = "debug.log";
            vendor.DebugFileSize = "1024";
            vendor.DebugLevel = 3;
            vendor.DebugMode = 1;
            // The reread expects 1, so the second DebugMode value does not end up in the INI.
            vendor.DebugMode = 2;
            vendor.LogZeroByteMessages = true;
            vendor.J1939InterpacketDelay = 5;

            // A new VendorAPI reads the file again, showing the setters wrote through to disk and
            // not just to the object.
            VendorAPI reread = new VendorAPI("debug");
            Assert.Equal("debug.log", reread.DebugFile);
            Assert.Equal("1024", reread.DebugFileSize);
            Assert.Equal(3, reread.DebugLevel);
            Assert.Equal(1, reread.DebugMode);
            Assert.True(reread.LogZeroByteMessages);
            Assert.Equal(5, reread.J1939InterpacketDelay);

            WindowsFolder.WriteIni("nodebug", FULL_INI);
            vendor = new VendorAPI("nodebug");
            vendor.DebugLevel = 3;
            vendor.DebugFile = "debug.log";
            vendor.J1939InterpacketDelay = 5;
            // Without the keys the file is left byte for byte as written, and both getters return
            // -1.
            Assert.Equal(FULL_INI, File.ReadAllText(vendor.IniPath));
            Assert.Equal(-1, vendor.DebugLevel);
            Assert.Equal(-1, vendor.J1939InterpacketDelay);
        }

        /// <summary>
        /// Initialize loads the loopback driver and reads its settings.
        /// </summary>
        [Fact]
        public void InitializesDriver()
        {
            VendorAPI vendor = WindowsFolder.InitializedLoopback();

            Assert.True(vendor.Initialized);
            Assert.Equal(1000u, vendor.TimeStampWeight);
            Assert.Equal("LoopbackMessage", vendor.MessageString);
            Assert.Equal("LoopbackError", vendor.ErrorString);
            // Both ids fall in the 0xC000 to 0xFFFF range of registered window messages, and they
            // are different ids.
            Assert.InRange(vendor.WM_Message, 0xC000, 0xFFFF);
            Assert.InRange(vendor.WM_Error, 0xC000, 0xFFFF);
            Assert.NotEqual(vendor.WM_Message, vendor.WM_Error);
            // A second Initialize on an initialized vendor also returns NO_ERRORS.
            Assert.Equal(RP1210ErrorCodes.NO_ERRORS, vendor.Initialize());
        }

        /// <summary>
        /// Each missing piece gives its error code: the vendor file, the driver, the INI, the
        /// devices and the driver's exports.
        /// </summary>
        [Theory]
        [InlineData("", null, null, RP1210ErrorCodes.API_VENDOR_FILE_NOT_PROVIDED)]
        [InlineData("nodriver", FULL_INI, null, RP1210ErrorCodes.API_VENDOR_DLL_NOT_FOUND)]
        [InlineData("noini", null, "System32/loopback.dll", RP1210ErrorCodes.API_INI_FILE_NOT_FOUND)]
        [InlineData("nodevices", "[VendorInformation]\nName=Test\n", "System32/loopback.dll", RP1210ErrorCodes.API_FUNCTIONS_NOT_INITIALIZED)]
        [InlineData("noexports", FULL_INI, "../libUser32.so", RP1210ErrorCodes.API_FUNCTIONS_NOT_INITIALIZED)]
        public void ReportsMissingPieces(string strVendor, string strIni, string strDriver, RP1210ErrorCodes eExpected)
        {
            string strWindows = System.Environment.GetEnvironmentVariable("windir");
            // An empty vendor name writes no INI, so only the missing-name check applies.
            if (strVendor.Length > 0)
            {
                WindowsFolder.WriteIni(strVendor, strIni);
            }

            if (strDriver != null)
            {
                // The driver is copied into System32 as VENDOR.dll, the place where Initialize
                // looks for it.
                File.Copy(Path.Combine(strWindows, strDriver), Path.Combine(strWindows, "System32", strVendor + ".dll"), true);
            }

            VendorAPI vendor = new VendorAPI(strVendor);

            // The INI without Devices or Protocols fails at function setup rather than with the
            // INI error. A library without RP1210 exports fails the same way.
            Assert.Equal(eExpected, vendor.Initialize());
            // Initialize returns the same code it stores in LastError, and in every case
            // Initialized stays false.
            Assert.Equal(eExpected, vendor.LastError);
            Assert.False(vendor.Initialized);
        }

        /// <summary>
        /// Before Initialize the formatted calls report it, the plain ones throw.
        /// </summary>
        [Fact]
        public void RefusesCallsBeforeInitialize()
        {
            VendorAPI vendor = new VendorAPI("loopback");
            StringBuilder strbBuffer = new StringBuilder();

            // The formatted send and read check for initialization and return the error code as a
            // short.
            Assert.Equal((short)RP1210ErrorCodes.API_FUNCTIONS_NOT_INITIALIZED, vendor.RP1210_SendFormattedMsg(0, "01", 0, 0, true));
            Assert.Equal(RP1210ErrorCodes.API_FUNCTIONS_NOT_INITIALIZED, vendor.LastError);
            Assert.Equal((short)RP1210ErrorCodes.API_FUNCTIONS_NOT_INITIALIZED, vendor.RP1210_ReadFormattedMsg(0, strbBuffer, 0, true, true, false, new byte[16]));
            // ReadDetailedVersion reports a null function pointer instead.
            Assert.Equal((short)RP1210ErrorCodes.INVALID_FUNCTION_POINTER_NULL, vendor.RP1210_ReadDetailedVersion(0, strbBuffer, strbBuffer, strbBuffer));
            Assert.Equal(0, vendor.RP1210_SendMessage(0, new byte[1], 1, 0, 0));
            // The plain calls differ before Initialize: SendMessage returns 0, ReadMessage throws
            // InvalidOperationException and ClientConnect throws NullReferenceException.
            Assert.Throws<System.InvalidOperationException>(() => vendor.RP1210_ReadMessage(0, new byte[16], 16, 0));
            Assert.Throws<System.NullReferenceException>(() => vendor.RP1210_ClientConnect(0, 1, "J1939", 0, 0, 0));
        }
    }
}
