namespace Dorvodor.Tests
{
    using Dorvodor.Rp1210Api;
    using Xunit;

    /// <summary>
    /// Tests of how a Protocol is classified from its protocol string.
    /// </summary>
    public class ProtocolTests
    {
        /// <summary>
        /// Each branch of the classification, in the order the constructor checks them.
        /// </summary>
        [Theory]
        [InlineData("J1708", Protocols.J1708)]
        [InlineData("J1708 J1939", Protocols.J1708)]
        [InlineData("J1939:Baud=Auto", Protocols.J1939)]
        [InlineData("ISO15765 over J1939", Protocols.ISO15765_J1939)]
        [InlineData("J1850_104k", Protocols.J1850_104K)]
        [InlineData("j1850vpw", Protocols.J1850_104K)]
        [InlineData("J1850_416K", Protocols.J1850_416K)]
        [InlineData("J1850 PWM", Protocols.J1850_416K)]
        [InlineData("J1850", Protocols.J1850)]
        [InlineData("can", Protocols.CAN)]
        [InlineData("ISO15765", Protocols.ISO15765)]
        [InlineData("PLC", Protocols.Other)]
        public void ClassifiesProtocolString(string strProtocol, Protocols eExpected)
        {
            Protocol protocol = new Protocol(1, strProtocol, "description", new Device[0]);

            Assert.Equal(eExpected, protocol.ProtocolType);
            Assert.Equal(strProtocol.ToUpper(), protocol.ProtocolString);
        }
    }
}
