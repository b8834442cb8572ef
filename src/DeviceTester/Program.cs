namespace Dorvodor.DeviceTester
{
    using System;
    using System.Text;
    using Dorvodor.Rp1210Api;

    /// <summary>
    /// The start of the DeviceTester: lists the installed adapters, or connects to one and sends and
    /// reads its messages.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// With no arguments, lists each vendor with its devices and protocols. With VENDOR DEVICE-ID
        /// PROTOCOL, connects and sends each line of standard input as a message of hex bytes, then
        /// prints every message read back with its sender's description.
        /// </summary>
        /// <param name="args">[in] Nothing, or the vendor, device id and protocol to connect to.</param>
        public static void Main(string[] args)
        {
            RP1210API rp1210Api = new RP1210API();
            if (rp1210Api.LastError != RP1210ErrorCodes.NO_ERRORS)
            {
                Console.WriteLine(rp1210Api.LastError);
                return;
            }

            if (args.Length != 3)
            {
                foreach (VendorAPI vendor in rp1210Api.Vendors)
                {
                    Console.WriteLine(vendor);
                    foreach (Device device in vendor.GetSupportedDevicesList())
                    {
                        Console.WriteLine("  {0} {1}", device.DeviceID, device.Description);
                        foreach (Protocol protocol in device.GetSupportedProtocolsList())
                        {
                            Console.WriteLine("    {0} {1}", protocol.ProtocolString, protocol.Description);
                        }
                    }
                }

                Console.WriteLine(UIStrings.message_MUST_SELECT_DEVICE_PROT);
                Console.WriteLine("DeviceTester VENDOR DEVICE-ID PROTOCOL");
                return;
            }

            VendorAPI vendorApi = Array.Find(rp1210Api.Vendors, vendor => vendor.VendorFile == args[0].ToLower());
            if (vendorApi == null)
            {
                Console.WriteLine(UIStrings.message_INVALID_ADAPTER);
                return;
            }

            if (vendorApi.Initialize() != RP1210ErrorCodes.NO_ERRORS)
            {
                Console.WriteLine("{0} {1}", UIStrings.message_API_FUNCTIONS_NOT_INITIALIZED, vendorApi.LastError);
                return;
            }

            short sClientID = vendorApi.RP1210_ClientConnect(0, short.Parse(args[1]), args[2], 0, 0, 0);
            if (sClientID >= 128)
            {
                StringBuilder strbError = new StringBuilder((int)RP1210Constants.MaxGetErrorMessageLength);
                vendorApi.RP1210_GetErrorMsg(sClientID, strbError);
                Console.WriteLine("{0} {1}", UIStrings.message_CANNOT_CONNECT_TO_BUS, strbError);
                return;
            }

            Console.WriteLine(UIStrings.message_Connected);

            // The protocol string decides whether the sender is a J1939 source address or a J1587 MID.
            bool bJ1939 = new Protocol(0, args[2], string.Empty, new Device[0]).ProtocolType == Protocols.J1939;
            byte[] byMsg = new byte[(int)RP1210Constants.Max_J1939_Message_Length];
            StringBuilder strbMessage = new StringBuilder();
            string strLine;
            while ((strLine = Console.ReadLine()) != null)
            {
                if (vendorApi.RP1210_SendFormattedMsg(sClientID, strLine, 0, 0, true) != 0)
                {
                    Console.WriteLine("{0}: {1}", vendorApi.LastError, strLine);
                }

                // After the 4-byte timestamp, J1939 has PGN(3) and priority before the source
                // address, and J1708 starts with the MID.
                while (vendorApi.RP1210_ReadFormattedMsg(sClientID, strbMessage, 0, true, true, false, byMsg) > 0)
                {
                    Console.WriteLine("{0}  {1}", strbMessage, bJ1939 ? SAs.GetDescription(byMsg[8]) : MIDs.GetDescription(byMsg[4]));
                }
            }

            vendorApi.RP1210_ClientDisconnect(sClientID);
            Console.WriteLine(UIStrings.message_NotConnected);
        }
    }
}
