namespace Dorvodor.Tests
{
    using Dorvodor.Rp1210Api;
    using Xunit;

    /// <summary>
    /// Tests of finding the installed vendors.
    /// </summary>
    public class RP1210APITests
    {
        /// <summary>
        /// The vendors of rp121064.ini are listed, and removed by object or by index.
        /// </summary>
        [Fact]
        public void FindsAndRemovesVendors()
        {
            RP1210API rp1210Api = new RP1210API();

            Assert.Equal(RP1210ErrorCodes.NO_ERRORS, rp1210Api.LastError);
            Assert.Equal("rp121064.ini", rp1210Api.Rp1210IniFile);
            VendorAPI vendor = Assert.Single(rp1210Api.Vendors);
            Assert.Equal("loopback", vendor.VendorFile);

            rp1210Api.RemoveVendor(1);
            rp1210Api.RemoveVendor(new object());
            Assert.Single(rp1210Api.Vendors);
            rp1210Api.RemoveVendor(vendor);
            Assert.Empty(rp1210Api.Vendors);
        }
    }
}
