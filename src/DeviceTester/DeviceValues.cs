using System;

namespace Dorvodor.DeviceTester
{
    /// <summary>
    /// These device values can be used for identification or printing detailed device information.
    /// </summary>
    public struct DeviceValues {
        /// <summary>
        /// This is the device name string returned by EnumeratedAdapter to identify the 
        /// device to be used in RP1210_ClientConnect.  
        /// </summary>
	    public string deviceName;
	
        /// <summary>
        /// This is the file that implements the RP1210A commands for the device.
        /// </summary>
	    public string driverFile;

        /// <summary>
        /// This is a number that identifies the vendor of the device.  This number is defined in the 
        /// VendorInfo structure returnd by RP1210_Load_HW_DLL.
        /// </summary>
	    public uint vendorNumber;
	
        /// <summary>
        /// This is a string that identifies one of the supported protocols implemented by the device.
        /// </summary>
	    public string[] protocol;
	
        /// <summary>
        /// This is a number used to differentiate between multiple devices from the same vendor.  
        /// This number is defined in the 
        /// VendorInfo structure returnd by RP1210_Load_HW_DLL.
        /// </summary>
	    public uint[] deviceNumber;
	
        /// <summary>
        /// This is a Boolean value that indicates whether the device is available for use, 
        /// rather than being in use.
        /// </summary>
	    public bool valid;

        /// <summary>
        /// This is a string, from the registry, that tells where the driver file is located.
        /// </summary>
	    public string registryInstallLocation;
    }	//**** END OF STRUCTURE - DEVICE_VALUES ***** 
}
