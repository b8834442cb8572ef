namespace Dorvodor.Rp1210Api
{
    /// <summary>
    /// Error codes reported by RP1210API and VendorAPI through LastError and their return values.
    /// </summary>
    public enum RP1210ErrorCodes : int
    {
        /// <summary>
        /// No error occurred.
        /// </summary>
        NO_ERRORS = 0,

        /// <summary>
        /// The RP1210 message could not be sent; the RP1210 ERR_MESSAGE_NOT_SENT code.
        /// </summary>
        SEND_COMMAND_MESSAGE_NOT_SENT = 159,

        /// <summary>
        /// The RP1210 INI file (rp121032.ini or rp121064.ini) could not be read.
        /// </summary>
        API_RP1210_INI_NOT_FOUND = 1000,

        /// <summary>
        /// The RP1210 INI file names no vendor.
        /// </summary>
        API_NO_VENDORS_FOUND = 1001,

        /// <summary>
        /// No vendor file name was given.
        /// </summary>
        API_VENDOR_FILE_NOT_PROVIDED = 1002,

        /// <summary>
        /// The vendor DLL is not in the System32 folder.
        /// </summary>
        API_VENDOR_DLL_NOT_FOUND = 1003,

        /// <summary>
        /// The vendor INI file, or its Devices or Protocols key, is missing.
        /// </summary>
        API_INI_FILE_NOT_FOUND = 1004,

        /// <summary>
        /// The vendor INI file has no vendor name.
        /// </summary>
        API_VENDOR_INI_FILE_NOT_FOUND = 1005,

        /// <summary>
        /// The vendor API functions are not initialized.
        /// </summary>
        API_FUNCTIONS_NOT_INITIALIZED = 1006,

        /// <summary>
        /// An RP1210B vendor DLL lacks RP1210_ReadDetailedVersion.
        /// </summary>
        APT_RP1210B_DETAILED_VERSION_NOT_SUPPORTED = 1007,

        /// <summary>
        /// The vendor INI file lists no devices.
        /// </summary>
        API_NO_DEVICES_SUPPORTED = 1008,

        /// <summary>
        /// The vendor INI file lists no protocols.
        /// </summary>
        API_NO_PROTOCOLS_SUPPORTED = 1009,

        /// <summary>
        /// The vendor DLL does not export the function called.
        /// </summary>
        INVALID_FUNCTION_POINTER_NULL = 1010
    }
}
