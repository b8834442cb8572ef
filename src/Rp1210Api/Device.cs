using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorvodor.Rp1210Api
{
    /// <summary>
    /// A class defining a device such as the Dorvodor USB-LINK.
    /// </summary>
    /// <remarks>
    /// This class is intended to hold a description of a device as defined in the RP1210x.ini
    /// file, wher 'x' is one of the four versions of the RP1210 specification (A / B / C / Updated B).
    /// </remarks>
    [Serializable]
    public class Device
    {
        /// <summary>
        /// Backing store for the protocol list; initialised here so it is never null, even when the
        /// constructor receives no protocols.
        /// </summary>
        private List<Protocol> supportedProtocols = new List<Protocol>();
        /// <summary>
        /// A detailed textual description of the device.
        /// </summary>
        private string description;

        /// <summary>
        /// A descriptive textual description of the device.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// The unique device id as defined in the RP1210x.ini file.
        /// </summary>
        private ushort deviceID;

        /// <summary>
        /// The unique device id as defined in the RP1210x.ini file.
        /// </summary>
        public ushort DeviceID
        {
            get { return deviceID; }
        }

        /// <summary>
        /// The vendor that has defined this device.
        /// </summary>
        private VendorAPI vendor;

        /// <summary>
        /// The vendor that has defined this device.
        /// </summary>
        public VendorAPI Vendor
        {
            get { return vendor; }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="_deviceID">The unique device id as defined in the RP1210x.ini file.</param>
        /// <param name="_description">A detailed textual description of the device.</param>
        /// <param name="_vendor">The vendor that has defined this device.</param>
        public Device(ushort _deviceID, string _description, VendorAPI _vendor, Protocol[] _protocols)
        {
            this.deviceID = _deviceID;
            this.description = _description;
            this.vendor = _vendor;
            // A null protocol array leaves the device with an empty list rather than failing.
            if (_protocols != null)
            {
                supportedProtocols.AddRange(_protocols);
            }
        }

        /// <summary>
        /// Get a list of protocols that this device supports.
        /// </summary>
        /// <returns>An array of Protocol objects.</returns>
        public Protocol[] GetSupportedProtocolsList()
        {
            // Returns a copy, so callers cannot add or remove protocols through the returned
            // array.
            return supportedProtocols.ToArray();
        }

        /// <summary>
        /// Null protocols are ignored. Duplicates are not checked, so adding the same protocol
        /// twice lists it twice.
        /// </summary>
        public void AddProtocolToList(Protocol protocol)
        {
            if (protocol != null)
            {
                supportedProtocols.Add( protocol );
            }
        }

        /// <summary>
        /// Returns a string representation of ths Device object
        /// </summary>
        /// <returns>A string representation of this Device object</returns>
        public override string ToString()
        {
            // May return null if the device was built with a null description.
            return description;
        }
    }
}
