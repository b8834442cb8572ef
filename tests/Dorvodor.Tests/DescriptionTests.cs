namespace Dorvodor.Tests
{
    using Dorvodor.DeviceTester;
    using Xunit;

    /// <summary>
    /// Tests of the J1939 source address and J1587 MID descriptions.
    /// </summary>
    public class DescriptionTests
    {
        /// <summary>
        /// Each table's first and last address, the gaps between the tables, and past 255.
        /// </summary>
        [Theory]
        [InlineData(0, "Engine #1")]
        [InlineData(70, "Engine Valve Controller")]
        [InlineData(71, "Reserved")]
        [InlineData(167, "Reserved")]
        [InlineData(168, "Trailer #5 Bridge")]
        [InlineData(207, "Other Trailer #1 Devices")]
        [InlineData(208, "Reserved")]
        [InlineData(231, "Reserved")]
        [InlineData(232, "Forward Road Image Processor")]
        [InlineData(255, "Global")]
        [InlineData(256, "")]
        public void DescribesSourceAddress(ushort usSA, string strExpected)
        {
            Assert.Equal(strExpected, SAs.GetDescription(usSA));
        }

        /// <summary>
        /// The table's first and last MID, either side of it, and past 255.
        /// </summary>
        [Theory]
        [InlineData(127, "Reserved")]
        [InlineData(128, "Engine #1")]
        [InlineData(250, "Steering Column Unit")]
        [InlineData(251, "Reserved")]
        [InlineData(256, "Reserved")]
        public void DescribesMid(ushort usMID, string strExpected)
        {
            Assert.Equal(strExpected, MIDs.GetDescription(usMID));
        }
    }
}
