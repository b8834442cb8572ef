namespace Dorvodor.Tests
{
    using System;
    using System.IO;
    using Dorvodor.DeviceTester;
    using Xunit;

    /// <summary>
    /// Tests of the DeviceTester start, with its arguments and standard input.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Without arguments it lists the vendor's devices and protocols and its usage.
        /// </summary>
        [Fact]
        public void ListsAdapters()
        {
            Assert.Equal(
                "Loopback Adapter - LOOPBACK\n  1 Loopback device 1\n    J1939 SAE J1939 Protocol\n    J1708 SAE J1708 Protocol\n"
                + "  2 Loopback device 2\n    J1939 SAE J1939 Protocol\nYou must select a device and a protocol.\nDeviceTester VENDOR DEVICE-ID PROTOCOL\n",
                Run(string.Empty));
        }

        /// <summary>
        /// Each line typed is sent and read back with the sender's source address description; a
        /// bad line is reported and the program goes on.
        /// </summary>
        [Fact]
        public void SendsTypedMessages()
        {
            string[] strLines = Run("04 F0 00 03 00 FF 11 22\n0G\n04 F0 00 03 31 FF\n", "LOOPBACK", "1", "J1939").Split('\n');

            Assert.Equal("Connected", strLines[0]);
            Assert.Matches(@"^@00:00:\d\d\.\d{4}: 04  F0  00  03  00  FF  11  22  Engine #1$", strLines[1]);
            Assert.Equal("SEND_COMMAND_MESSAGE_NOT_SENT: 0G", strLines[2]);
            Assert.EndsWith(": 04  F0  00  03  31  FF  Cab Controller - Primary", strLines[3]);
            Assert.Equal("Not Connected", strLines[4]);
        }

        /// <summary>
        /// A J1708 sender is described by its MID; an unknown vendor or a refused connection ends
        /// the program with its message.
        /// </summary>
        [Theory]
        [InlineData("loopback 1 J1708", ": 80  11  Engine #1\nNot Connected\n")]
        [InlineData("nosuch 1 J1708", "Invalid adapter\n")]
        [InlineData("loopback 2 J1708", "Cannot connect to Bus. The device does not support this protocol\n")]
        public void EndsSessions(string strArgs, string strExpectedEnd)
        {
            Assert.EndsWith(strExpectedEnd, Run("08 80 11\n", strArgs.Split(' ')));
        }

        /// <summary>
        /// Runs the program with the given standard input and returns what it printed.
        /// </summary>
        private static string Run(string strInput, params string[] args)
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(strInput));
            Console.SetOut(output);
            try
            {
                Program.Main(args);
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }

            return output.ToString();
        }
    }
}
