/*
 * Drives VendorAPI against the loopback adapter to check what reaches the caller: which clients
 * read a message, how it is formatted, version, error and status calls, bus statistics and driver
 * error codes. Most tests start from WindowsFolder.InitializedLoopback, connect clients by device
 * id and protocol string, act through them and disconnect them at the end, since every test shares
 * the same adapter. J1939 messages are written as PGN (3 bytes), priority, source address,
 * destination address and then data. A read puts a 4-byte timestamp in front of the received
 * bytes.
 */
namespace Dorvodor.Tests
{
    using System.Linq;
    using System.Text;
    using Dorvodor.Rp1210Api;
    using Xunit;

    /// <summary>
    /// Tests of talking to the loopback adapter through its vendor's driver.
    /// </summary>
    public class AdapterTests
    {
        /// <summary>
        /// A message sent on a device and protocol reaches every client on them, formatted on
        /// reading; a client on another protocol gets nothing, nor the sender with echo off or a
        /// client with receive off.
        /// </summary>
        [Fact]
        public void SendsAndReadsMessages()
        {
            VendorAPI vendor = WindowsFolder.InitializedLoopback();
            // The sender and listener share device 1 and J1939, with the listener's string
            // carrying a baud option, while the J1708 client shares only the device.
            short sSender = vendor.RP1210_ClientConnect(0, 1, "J1939", 0, 0, 0);
            short sListener = vendor.RP1210_ClientConnect(0, 1, "J1939:Baud=Auto", 0, 0, 0);
            short sJ1708 = vendor.RP1210_ClientConnect(0, 1, "J1708", 0, 0, 0);
            byte[] byMsg = new byte[64];
            StringBuilder strbMessage = new StringBuilder();

            Assert.Equal(0, vendor.RP1210_SendFormattedMsg(sSender, "04 F0 00 03 00 FF 11 22", 0, 0, true));
            // The flags after the block value ask for no timestamp, hex and no echo byte, so the
            // text is the 8 sent bytes alone. The count of 12 is those 8 bytes plus the 4-byte
            // timestamp.
            Assert.Equal(12, vendor.RP1210_ReadFormattedMsg(sListener, strbMessage, 0, false, true, false, byMsg));
            Assert.Equal("04  F0  00  03  00  FF  11  22", strbMessage.ToString());
            // The sender reads its own message back. With the timestamp flag set and hex off, each
            // byte prints as three decimal digits after the time.
            Assert.Equal(12, vendor.RP1210_ReadFormattedMsg(sSender, strbMessage, 0, true, false, false, byMsg));
            Assert.Matches(@"^@00:\d\d:\d\d\.\d{4}: 004  240  000  003  000  255  017  034$", strbMessage.ToString());
            // A J1708 client on the same device gets nothing from a J1939 send.
            Assert.Equal(0, vendor.RP1210_ReadMessage(sJ1708, byMsg, 64, 0));

            // With hex off the tokens are decimal: 8 is the priority, 128 the MID and 17 the data.
            Assert.Equal(0, vendor.RP1210_SendFormattedMsg(sJ1708, "8 128 17", 0, 0, false));
            // 6 bytes come back, the timestamp plus MID and data, so the priority byte is not
            // delivered.
            Assert.Equal(6, vendor.RP1210_ReadMessage(sJ1708, byMsg, 64, 0));
            Assert.Equal(new byte[] { 128, 17 }, byMsg.Skip(4).Take(2));
            // A raw send of PGN 00 EA 00, priority 6, source 0xF9 and destination 0 carries no
            // data.
            Assert.Equal(0, vendor.RP1210_SendMessage(sSender, new byte[] { 0, 0xEA, 0, 6, 0xF9, 0 }, 6, 0, 0));
            // 4 timestamp bytes, 3 PGN bytes and the priority put the source address at index 8.
            Assert.Equal(10, vendor.RP1210_ReadMessage(sListener, byMsg, 64, 0));
            Assert.Equal(0xF9, byMsg[8]);
            Assert.Equal(10, vendor.RP1210_ReadMessage(sSender, byMsg, 64, 0));

            vendor.RP1210_SendCommand((short)Commands.RP1210_Echo_Transmitted_Messages, sSender, new byte[] { (byte)RP1210Constants.EchoOff }, 1);
            vendor.RP1210_SendCommand((short)Commands.RP1210_Set_Message_Receive, sListener, new byte[] { (byte)RP1210Constants.ReceiveOff }, 1);
            vendor.RP1210_SendMessage(sSender, new byte[] { 0, 0xEA, 0, 6, 0xF9, 0 }, 6, 0, 0);
            // With echo off on the sender and receive off on the listener, the sum of both reads
            // shows that neither client gets the message.
            Assert.Equal(0, vendor.RP1210_ReadMessage(sSender, byMsg, 64, 0) + vendor.RP1210_ReadMessage(sListener, byMsg, 64, 0));
            vendor.RP1210_SendCommand((short)Commands.RP1210_Echo_Transmitted_Messages, sSender, new byte[] { (byte)RP1210Constants.EchoOn }, 1);
            vendor.RP1210_SendCommand((short)Commands.RP1210_Set_Message_Receive, sListener, new byte[] { (byte)RP1210Constants.ReceiveOn }, 1);
            vendor.RP1210_SendMessage(sSender, new byte[] { 0, 0xEA, 0, 6, 0xF9, 0 }, 6, 0, 0);
            // After both settings are turned back on, each client reads the 10 bytes again, for 20
            // in all.
            Assert.Equal(20, vendor.RP1210_ReadMessage(sSender, byMsg, 64, 0) + vendor.RP1210_ReadMessage(sListener, byMsg, 64, 0));
            Assert.Equal(0, vendor.RP1210_SendCommand((short)Commands.RP1210_Set_All_Filters_States_to_Pass, sSender, new byte[0], 0));
            Assert.Equal(0, vendor.RP1210_ClientDisconnect(sSender));
            Assert.Equal(0, vendor.RP1210_ClientDisconnect(sListener));
            Assert.Equal(0, vendor.RP1210_ClientDisconnect(sJ1708));
        }

        /// <summary>
        /// A message with a token that is not one byte is not sent at all.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("04 0G", true)]
        [InlineData("04 100", true)]
        [InlineData("04  F0", true)]
        [InlineData("04 1000", false)]
        [InlineData("04 256", false)]
        public void RejectsBadTokens(string strMessage, bool bHex)
        {
            // The J1708 client both sends and reads, so any message that did get out would be read
            // back at 246.
            VendorAPI vendor = WindowsFolder.InitializedLoopback();
            short sClientID = vendor.RP1210_ClientConnect(0, 1, "J1708", 0, 0, 0);

            // The return value and LastError both carry the RP1210 not-sent code.
            Assert.Equal((short)RP1210ErrorCodes.SEND_COMMAND_MESSAGE_NOT_SENT, vendor.RP1210_SendFormattedMsg(sClientID, strMessage, 0, 0, bHex));
            Assert.Equal(RP1210ErrorCodes.SEND_COMMAND_MESSAGE_NOT_SENT, vendor.LastError);
            Assert.Equal(0, vendor.RP1210_ReadMessage(sClientID, new byte[64], 64, 0));
            vendor.RP1210_ClientDisconnect(sClientID);
        }

        /// <summary>
        /// The timestamp follows TimeStampWeight; bytes print in hex or decimal, after the echo
        /// byte when there is one; a length past the buffer gives an empty string.
        /// </summary>
        [Fact]
        public void FormatsMessages()
        {
            // The first four bytes are the timestamp 0x0038CEFC, which is 3,723,004 ticks. The
            // rest are data.
            byte[] byMsg = new byte[] { 0x00, 0x38, 0xCE, 0xFC, 0x0A, 0xFF, 0x01 };
            // This vendor is never initialized, so its timestamp uses a weight other than the
            // driver's 1000.
            VendorAPI vendor = new VendorAPI("loopback");

            Assert.Equal("@00:00:03.7235: 0A  FF  01", vendor.FormatMessage(true, true, false, byMsg, 7));
            // The echo flag takes byte 4 (0x0A) as the echo byte and skips it. Hex off prints FF
            // and 01 as 255 and 001.
            Assert.Equal("255  001", vendor.FormatMessage(false, false, true, byMsg, 7));
            // A length of 8 runs past the 7-byte buffer and yields an empty string, not an
            // exception.
            Assert.Equal(string.Empty, vendor.FormatMessage(true, true, false, byMsg, 8));
            // At a weight of 1000, 3,723,004 ticks come out as 3723.004 seconds, that is 1 hour, 2
            // minutes and 3.004 seconds. A length of 4 leaves only the timestamp and its
            // separator.
            Assert.Equal("@01:02:03.0040: ", WindowsFolder.InitializedLoopback().FormatMessage(true, true, false, byMsg, 4));
        }

        /// <summary>
        /// The adapter's versions, error texts and hardware status reach the caller.
        /// </summary>
        [Fact]
        public void ReadsVersionsErrorsAndStatus()
        {
            VendorAPI vendor = WindowsFolder.InitializedLoopback();
            // Four buffers are reused for the plain version and then the detailed version.
            StringBuilder[] strbVersions = Enumerable.Range(0, 4).Select(i => new StringBuilder(17)).ToArray();
            StringBuilder strbError = new StringBuilder((int)RP1210Constants.MaxGetErrorMessageLength);
            byte[] byStatus = new byte[16];

            Assert.Equal(0, vendor.RP1210_ReadVersion(strbVersions[0], strbVersions[1], strbVersions[2], strbVersions[3]));
            // The four buffers are the driver's major and minor version, then the API's major and
            // minor version.
            Assert.Equal("1.0 3.0", strbVersions[0] + "." + strbVersions[1] + " " + strbVersions[2] + "." + strbVersions[3]);
            short sJ1939 = vendor.RP1210_ClientConnect(0, 1, "J1939", 0, 0, 0);
            short sJ1708 = vendor.RP1210_ClientConnect(0, 1, "J1708", 0, 0, 0);
            Assert.Equal(0, vendor.RP1210_ReadDetailedVersion(sJ1939, strbVersions[0], strbVersions[1], strbVersions[2]));
            Assert.Equal("loopback", strbVersions[2].ToString());
            // Code 134 has its own text, which matches the unknown-device connect in
            // ReportsDriverErrors.
            Assert.Equal(0, vendor.RP1210_GetErrorMsg(134, strbError));
            Assert.Equal("The adapter has no such device", strbError.ToString());
            Assert.Equal(154, vendor.RP1210_GetErrorMsg(1, strbError));
            // The call returns the number of status bytes written, 12, and the other 4 of the
            // 16-byte buffer stay zero.
            Assert.Equal(12, vendor.RP1210_GetHardwareStatus(sJ1708, byStatus, 16, 0));
            Assert.Equal(new byte[] { 1, 2, 0, 0, 1, 1, 0, 0, 1, 1, 0, 0, 0, 0, 0, 0 }, byStatus);
            vendor.RP1210_ClientDisconnect(sJ1939);
            vendor.RP1210_ClientDisconnect(sJ1708);
        }

        /// <summary>
        /// GET_BUS_STATS fills each Config through DoIoctl; a refused command leaves them as they were.
        /// </summary>
        [Fact]
        public void CountsBusStatistics()
        {
            VendorAPI vendor = WindowsFolder.InitializedLoopback();
            // Both clients connect to device 2 so their traffic is counted apart from device 1.
            short sSender = vendor.RP1210_ClientConnect(0, 2, "J1939", 0, 0, 0);
            short sListener = vendor.RP1210_ClientConnect(0, 2, "J1939", 0, 0, 0);
            // Every Value starts at 7, so the GET_BUS_STATS check can tell a written value from
            // one left unchanged.
            VendorAPI.Config[] configs = new[] { BusStatsParams.CAN_TX_OK, BusStatsParams.CAN_RX_OK, BusStatsParams.CAN_TEC }
                .Select(parameter => new VendorAPI.Config { Parameter = (uint)parameter, Value = 7 }).ToArray();

            // Statistics are cleared first, so the counts below cover only the one send.
            Assert.Equal(0, vendor.RP1210_Ioctl(sSender, (uint)IoctlIDs.CLEAR_BUS_STATS, System.IntPtr.Zero, System.IntPtr.Zero));
            vendor.RP1210_SendFormattedMsg(sSender, "04 F0 00 03 00 FF", 0, 0, true);
            Assert.Equal(0, vendor.DoIoctl(sSender, (uint)IoctlIDs.GET_BUS_STATS, ref configs));
            // With the sender and listener both connected, the one send counts as one transmit and
            // two receives, with no transmit errors.
            Assert.Equal(new uint[] { 1, 2, 0 }, configs.Select(config => config.Value));

            configs[0].Value = 9;
            // GET_DEVICE_STATUS is refused with 143. The array keeps the 9 set locally, so a
            // failed DoIoctl does not write back.
            Assert.Equal(143, vendor.DoIoctl(sSender, (uint)IoctlIDs.GET_DEVICE_STATUS, ref configs));
            Assert.Equal(new uint[] { 9, 2, 0 }, configs.Select(config => config.Value));
            vendor.RP1210_ClientDisconnect(sSender);
            vendor.RP1210_ClientDisconnect(sListener);
        }

        /// <summary>
        /// The driver's error codes reach the caller: an unknown device or protocol, a bad client id.
        /// </summary>
        [Fact]
        public void ReportsDriverErrors()
        {
            VendorAPI vendor = WindowsFolder.InitializedLoopback();

            // Device 3 is not on the adapter, which has only devices 1 and 2.
            Assert.Equal(134, vendor.RP1210_ClientConnect(0, 3, "J1939", 0, 0, 0));
            // Device 2 supports J1939 only, so a J1708 connect is refused with 136.
            Assert.Equal(136, vendor.RP1210_ClientConnect(0, 2, "J1708", 0, 0, 0));
            Assert.Equal(129, vendor.RP1210_SendFormattedMsg(15, "04 F0 00 03 00 FF", 0, 0, true));
            // Client 15 was never connected. ReadMessage reports the error as a negative count,
            // while the other calls return it as is.
            Assert.Equal(-129, vendor.RP1210_ReadMessage(15, new byte[64], 64, 0));
            Assert.Equal(129, vendor.RP1210_ClientDisconnect(-1));
        }
    }
}
