using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorvodor.Rp1210Api
{
    /// <summary>
    /// A class representing a communications protocol as defined in RP1210x.
    /// </summary>
    [Serializable]
    public class Protocol
    {
        /// <summary>
        /// Devices are copied in at construction only; this class offers no way to add one later.
        /// </summary>
        private List<Device> supportedDevices = new List<Device>();

        /// <summary>
        /// A detailed textual description of the protocol as defined in the RP1210x.ini file.
        /// </summary>
        private string description;

        /// <summary>
        /// A detailed textual description of the protocol as defined in the RP1210x.ini file.
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// The number of devices that support this protocol.
        /// </summary>
        public int NumberOfSupportedDevices
        {
            get { return supportedDevices.Count; }
        }

        /// <summary>
        /// The unique protocol id as defined in the RP1210x.ini file.
        /// </summary>
        private ushort protocolID;

        /// <summary>
        /// The unique protocol id as defined in the RP1210x.ini file.
        /// </summary>
        public ushort ProtocolID
        {
            get { return protocolID; }
        }

        /// <summary>
        /// A text representation of the protocol id.
        /// </summary>
        private string protocolString;

        /// <summary>
        /// A text representation of the protocol id.
        /// </summary>
        /// <example>J1708, J1939, J1850, CAN, ISO15765</example>
        public string ProtocolString
        {
            get { return protocolString; }
        }

        private Protocols protocol;

        /// <summary>
        /// The Protocol type as defined by the Protocols enumeration.
        /// </summary>
        public Protocols ProtocolType
        {
            get { return protocol; }
        }

        /// <summary>
        /// Obtain the Devices that support this protocol.
        /// </summary>
        /// <returns>An array of Device objects.</returns>
        public Device[] GetSupportedDevices()
        {
            return supportedDevices.ToArray();
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="_protocolId">Protocol id.</param>
        /// <param name="_protocolString">Protocol string.</param>
        /// <param name="_description">Description of the protocol.</param>
        public Protocol(ushort _protocolId, string _protocolString, string _description, Device[]  devices)
        {
            this.protocolID = _protocolId;
            // Upper-casing lets the checks below match "can" or "vpw" regardless of how the INI
            // file spells them. A null protocol string throws here.
            this.protocolString = _protocolString.ToUpper();
            this.description = _description;
            
            // AddRange throws on a null array, so callers must pass an empty array when there are
            // no devices.
            this.supportedDevices.AddRange(devices);

            // Order matters: the first matching substring wins. "1708" is checked before
            // everything else, so any string containing it is J1708 whatever else it holds.
            if (this.protocolString.IndexOf("1708") > -1)
            {
                this.protocol = Protocols.J1708;
            }
            else if (this.protocolString.IndexOf("1939") > -1)
            {
                // A string naming both J1939 and ISO 15765 is the combined type, not plain J1939.
                if (this.protocolString.IndexOf("15765") == -1)
                {
                    this.protocol = Protocols.J1939;
                }
                else
                {
                    this.protocol = Protocols.ISO15765_J1939;
                }
            }
            else if (this.protocolString.IndexOf("1850") > -1)
            {
                // Within J1850, "104" or "VPW" selects 10.4K and "416" or "PWM" selects 41.6K.
                // Anything else stays generic J1850.
                if ((this.protocolString.IndexOf("104") > -1) || (this.protocolString.IndexOf("VPW") > -1)) // VPW
                {
                    this.protocol = Protocols.J1850_104K;
                }
                else if (this.protocolString.IndexOf("416") > -1 || (this.protocolString.IndexOf("PWM") > -1))
                {
                    this.protocol = Protocols.J1850_416K;
                }
                else
                {
                    this.protocol = Protocols.J1850;
                }
            }
            else if (this.protocolString.IndexOf("CAN") > -1)
            {
                this.protocol = Protocols.CAN;
            }
            else if (this.protocolString.IndexOf("15765") > -1)
            {
                // Only reached when "1939" was absent, since that case is handled above, so this
                // else branch cannot be taken.
                if (this.protocolString.IndexOf("1939") == -1)
                {
                    this.protocol = Protocols.ISO15765;
                }
                else
                {
                    this.protocol = Protocols.ISO15765_J1939;
                }
            }
            else
            {
                this.protocol = Protocols.Other;
            }
        }

        /// <summary>
        /// Returns a string representation of ths Protocol object
        /// </summary>
        /// <returns>A string representation of this Protocol object</returns>
        public override string ToString()
        {
            return description;
        }

    }
}
