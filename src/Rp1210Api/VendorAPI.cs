namespace Dorvodor.Rp1210Api
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Wraps one vendor's RP1210 driver, named by a base file name that is shared by its ini in the
    /// Windows directory and its DLL in System32. The constructor reads the ini files and builds
    /// the device and protocol lists. Initialize loads the DLL and binds its exports.
    /// </summary>
    [Serializable()]
    public class VendorAPI : IDisposable
    {
        /// <summary>
        /// Size of INI file read/write buffer.
        /// </summary>
        private const int INI_BUFFER_SIZE = 1024;

        /// <summary>
        /// Max message buffer for RP1210 API messages.
        /// </summary>
        private const ushort MAX_MSG_BUFF = 2048;

        /// <summary>
        /// Parameter error.
        /// </summary>
        private const short ERR_MESSAGE_NOT_SENT = 159;

        /// <summary>
        /// Local implementation of vendor API for client connect to the vendor API.
        /// </summary>
        protected RP1210_ClientConnect_Delegate rp1210_ClientConnect;

        /// <summary>
        /// Local implementation of vendor API for client disconnect from the vendor API.
        /// </summary>
        protected RP1210_ClientDisconnect_Delegate rp1210_ClientDisconnect;

        /// <summary>
        /// Local implementation of vendor API for sending a message.
        /// </summary>
        protected RP1210_SendMessage_Delegate rp1210_SendMessage;

        /// <summary>
        /// Local implementation of vendor API for a reading a message.
        /// </summary>
        protected RP1210_ReadMessage_Delegate rp1210_ReadMessage;

        /// <summary>
        /// Local implementation of vendor API for I/O control.
        /// </summary>
        protected RP1210_Ioctl_Delegate rp1210_Ioctl;

        /// <summary>
        /// Local implementation of vendor API for sending command.
        /// </summary>
        protected RP1210_SendCommand_Delegate rp1210_SendCommand;

        /// <summary>
        /// Local implementation of vendor API for reading version information.
        /// </summary>
        protected RP1210_ReadVersion_Delegate rp1210_ReadVersion;

        /// <summary>
        /// Local implementation of vendor API for getting the error message based on error code.
        /// </summary>
        protected RP1210_GetErrorMsg_Delegate rp1210_GetErrorMsg;

        /// <summary>
        /// Local implementation of vendor API for getting hardward status.
        /// </summary>
        protected RP1210_GetHardwareStatus_Delegate rp1210_GetHardwareStatus;

        /// <summary>
        /// Local implementation of vendor API for getting detailed version information.
        /// </summary>
        protected RP1210_ReadDetailedVersion_Delegate rp1210_ReadDetailedVersion;

        /// <summary>
        /// Explicitly loaded vendor API implementation DLL.
        /// </summary>
        protected ExplicitlyLoadedDLL lib;

        /// <summary>
        /// Handle to the vendor API DLL.
        /// </summary>
        private uint hDLL;

        /// <summary>
        /// Whether the vendor API supports debug logging.
        /// </summary>
        private bool isDebugSupported;

        /// <summary>
        /// Last error that occurred in the vendor API.
        /// </summary>
        private RP1210ErrorCodes lastError;

        /// <summary>
        /// Windows message ID registered for the error string.
        /// </summary>
        private ushort errorStringId;

        /// <summary>
        /// Debug level of the vendor API.
        /// </summary>
        private int debugLevel;

        /// <summary>
        /// Whether the vendor API has been initialized.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// J1939 interpacket delay, -1 if not supported.
        /// </summary>
        private int j1939InterpacketDelay;

        /// <summary>
        /// Whether zero byte messages are logged.
        /// </summary>
        private bool logZeroByteMessages;

        /// <summary>
        /// Windows message ID registered for the message string.
        /// </summary>
        private ushort messageStringId;

        /// <summary>
        /// RP1210 specification implemented by the vendor.
        /// </summary>
        private Implementations rp1210Implementation;

        /// <summary>
        /// Maximum number of RTS/CTS sessions.
        /// </summary>
        private byte rtsCtsSessions;

        /// <summary>
        /// Weight applied for timestamping received messages.
        /// </summary>
        private uint timeStampWeight;

        /// <summary>
        /// List of supported devices for the vendor API.
        /// </summary>
        private List<Device> supportedDevices = new List<Device>();

        /// <summary>
        /// List of supported protocols for the vendor API.
        /// </summary>
        private List<Protocol> supportedProtocols = new List<Protocol>();

        /// <summary>
        /// Auto-detect capable, A, B C, if empty for RP1210C it is no auto-detect capable.
        /// </summary>
        private string autoDetectCapable = string.Empty;

        /// <summary>
        /// Error string returned by the API vendor during error processing.
        /// </summary>
        private string errorString = string.Empty;

        /// <summary>
        /// Base name of the ini and DLL files.
        /// </summary>
        private string file = string.Empty;

        /// <summary>
        /// Base name of the debug file.
        /// </summary>
        private string debugFile = string.Empty;

        /// <summary>
        /// Maximum size of the debug file.
        /// </summary>
        private string debugFileSize = string.Empty;

        /// <summary>
        /// Base name of the debug ini file, if null the debug infor is stored in the regular ini file.
        /// </summary>
        private string debugIniFile = string.Empty;

        /// <summary>
        /// Debug mode of the vendor API DLL, 0 - RP1210 tx and rx, 1 - adapter tx and rx, -1 unknown.
        /// </summary>
        private int debugMode = -1;

        /// <summary>
        /// Message string used to cause WM_USER + MessageString between the DLL and the calling application.
        /// </summary>
        private string messageString = string.Empty;

        /// <summary>
        /// Vendor name.
        /// </summary>
        private string vendorName = string.Empty;

        /// <summary>
        /// Version number of the vendor API DLL.
        /// </summary>
        private string version = string.Empty;

        /// <summary>
        /// Constructor for an instance of the VendorAPI class.
        /// </summary>
        /// <param name="strFile">[in] The base file name without an extension.</param>
        public VendorAPI(string strFile)
        {
            // Besides clearing state, this sets timeStampWeight to 1 and rp1210Implementation to
            // RP1210A before any ini value is read.
            this.InitDataMembers();
            // The base name must be set first, because IniFile, IniPath and DebugIniPath are all
            // derived from it.
            this.VendorFile = strFile;
            this.vendorName = string.Empty;
            this.lastError = RP1210ErrorCodes.NO_ERRORS;

            // The vendor ini is read first because its DebugIni key decides which file
            // ReadDatafromDebugIni reads.
            this.ReadDataFromVendorIni();            
            this.ReadDatafromDebugIni();

            // GetConfigs fills supportedDevices, which Initialize requires to be non-empty. Its
            // result replaces any error left by ReadDataFromVendorIni. A non-numeric device or
            // protocol id throws FormatException out of the constructor.
            RP1210ErrorCodes configError = this.GetConfigs();
            if (configError != RP1210ErrorCodes.NO_ERRORS)
            {
                // Close clears both lists and resets the members, so a later Initialize on this
                // instance stops at the empty device check. The error is kept past the reset.
                this.Close();
                this.lastError = configError;
            }
        }

        /// <summary>
        /// Vendor API function for connecting a client.
        /// </summary>
        protected delegate short RP1210_ClientConnect_Delegate(uint hwndClient, short sDeviceID, string strProtocol, int iTxBufferSize, int iRxBufferSize, short sIsAppPacketizingIncomingMsgs);

        /// <summary>
        /// Vendor API function for disconnecting a client.
        /// </summary>
        protected delegate short RP1210_ClientDisconnect_Delegate(short nClientID);

        /// <summary>
        /// Vendor API function for getting an error description.
        /// </summary>
        protected delegate short RP1210_GetErrorMsg_Delegate(short ErrorCode, [MarshalAs(UnmanagedType.LPStr)] StringBuilder fpchDescription);

        /// <summary>
        /// Vendor API function for getting the hardware status.
        /// </summary>
        protected delegate short RP1210_GetHardwareStatus_Delegate(short nClientID, [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] fpchClientInfo, short nInfoSize, short nBlockOnRequest);

        /// <summary>
        /// Vendor API function for I/O control.
        /// </summary>
        protected delegate short RP1210_Ioctl_Delegate(short nClientID, uint arg, IntPtr param1, IntPtr param2);

        /// <summary>
        /// Vendor API function for reading detailed version information.
        /// </summary>
        protected delegate short RP1210_ReadDetailedVersion_Delegate(short sClientID, StringBuilder strAPIVersion, StringBuilder strDLLVerison, StringBuilder strFWVersion);

        /// <summary>
        /// Vendor API function for reading a message.
        /// </summary>
        protected delegate short RP1210_ReadMessage_Delegate(short nClientID, [In, Out, MarshalAs(UnmanagedType.LPArray)] byte[] fpchAPIMessage, short nBufferSize, short nBlockOnRead);

        /// <summary>
        /// Vendor API function for reading version information.
        /// </summary>
        protected delegate short RP1210_ReadVersion_Delegate(StringBuilder strDLLMajor, StringBuilder strDLLMinor, StringBuilder strAPIMajor, StringBuilder strAPIMinor);

        /// <summary>
        /// Vendor API function for sending a command.
        /// </summary>
        protected delegate short RP1210_SendCommand_Delegate(short nCommandNumber, short nClientID, [In, MarshalAs(UnmanagedType.LPArray)] byte[] fpchClientCommand, short nMessageSize);

        /// <summary>
        /// Vendor API function for sending a message.
        /// </summary>
        protected delegate short RP1210_SendMessage_Delegate(short nClientID, [In, MarshalAs(UnmanagedType.LPArray)] byte[] fpchClientMessage, short nMessageSize, short nNotifyStatusOnTx, short nBlockOnSend);

        /// <summary>
        /// Local structure of configurations used in the DoIOCtl function.
        /// </summary>
        public struct Config
        {
            /// <summary>
            /// Configuration parameter, change it as needed then pass it to the DoIOCtl function.
            /// </summary>
            public uint Parameter;
            
            /// <summary>
            /// Value associated with the configuration parameter, change it as needed then pass it to the
            /// DoIOCtl function.
            /// </summary>
            public uint Value;
        }

        /// <summary>
        /// Local structure of configurations that is marshaled directly to the function within the vendor API.
        /// </summary>
        private struct ConfigList
        {
            /// <summary>
            /// Number of configuration parameters in the list.
            /// </summary>
            public uint NumParams;

            /// <summary>
            /// Pointer to where [NumParams] parameters are stored.
            /// </summary>
            public System.IntPtr ListPtr;
        }

        /// <summary>
        /// Destructor, called on exit to cleanup.
        /// </summary>
        ~VendorAPI()
        {
            // Passing false keeps the finalizer from touching lib, which may already have been
            // finalized.
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the name of the DLL that contains the vendor API.
        /// </summary>
        /// <returns>Name of the DLL that contains the vendor API.</returns>
        public string ApiFile
        {
            // ApiFile and IniFile share one base name, so setting either one moves both file names
            // together.
            get { return Path.ChangeExtension(this.file, ".dll"); }
            set { this.VendorFile = value; }
        }

        /// <summary>
        /// Gets a string that dictates whether the device is auto-detect capable.
        /// </summary>
        public string AutoDetect
        {
            get { return this.autoDetectCapable; }
        }

        /// <summary>
        /// Gets message used to post errors between the DLL and the calling application.
        /// </summary>
        /// <returns>Message ID generated by using RegisterWindowMessage.</returns>
        public ushort WM_Error
        {
            get { return this.errorStringId; }
        }

        /// <summary>
        /// Gets error string returned by the last error condition.
        /// </summary>
        /// <returns>Null terminated error string.</returns>
        public string ErrorString
        {
            get { return this.errorString; }
        }

        /// <summary>
        /// Gets or sets the vendor file name.
        /// </summary>
        public string VendorFile
        {
            get
            {
                return this.file;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.file = string.Empty;
                }
                else
                {
                    // The directory and extension are dropped and the name is lower-cased, so
                    // "C:\Windows\ABC.INI" becomes "abc". IniFile and ApiFile then give "abc.ini"
                    // and "abc.dll".
                    this.file = Path.GetFileNameWithoutExtension(value.ToLower());
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the debug file, a value less then 0 disables debugging.
        /// </summary>
        public string DebugFile
        {
            get
            {
                return this.debugFile;
            }

            set
            {
                // Sets are ignored when DebugLevel was absent from the debug ini. The write
                // happens only if the vendor ini exists in the Windows directory, but it goes to
                // DebugIniPath, which can be a separate file. The read-only flag is cleared first
                // so WritePrivateProfileString can change the file.
                if (this.isDebugSupported)
                {
                    this.debugFile = value;
                    
                    if (File.Exists(this.IniPath))
                    {
                        StringBuilder strbValue = new StringBuilder();
                        strbValue.Append(value);
                        FileInfo fileInfo = new FileInfo(this.DebugIniPath);
                        fileInfo.IsReadOnly = false;

                        WritePrivateProfileString("VendorInformation", "DebugFile", strbValue, this.DebugIniPath);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum size of the debug file.
        /// </summary>
        public string DebugFileSize
        {
            get
            {
                return this.debugFileSize;
            }

            set
            {
                // Same rules as DebugFile: the set is ignored without debug support and written to
                // DebugIniPath only when the vendor ini exists.
                if (this.isDebugSupported)
                {
                    this.debugFileSize = value;

                    if (File.Exists(this.IniPath))
                    {
                        StringBuilder strbValue = new StringBuilder();
                        strbValue.Append(value);
                        FileInfo fileInfo = new FileInfo(this.DebugIniPath);
                        fileInfo.IsReadOnly = false;

                        WritePrivateProfileString("VendorInformation", "DebugFileSize", strbValue, this.DebugIniPath);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the file name of the ini file associated with debugging.
        /// </summary>
        public string DebugIniFile
        {
            get { return this.debugIniFile; }
        }

        /// <summary>
        /// Gets the path to the debug ini file.
        /// </summary>
        public string DebugIniPath
        {
            get
            {
                if (!string.IsNullOrEmpty(this.debugIniFile))
                {
                    // Path.Combine returns debugIniFile unchanged when it is already a rooted
                    // path.
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), this.debugIniFile);
                }

                return this.IniPath;
            }
        }

        /// <summary>
        /// Gets or sets debug level of the vendor API.
        /// </summary>
        public int DebugLevel
        {
            get
            {
                return (this.debugLevel);
            }

            set
            {
                // Same rules as DebugFile: the set is ignored without debug support and written to
                // DebugIniPath only when the vendor ini exists.
                if (this.isDebugSupported)
                {
                    this.debugLevel = value;

                    if (File.Exists(this.IniPath))
                    {
                        StringBuilder strbValue = new StringBuilder();
                        strbValue.Append(this.debugLevel.ToString());

                        FileInfo fileInfo = new FileInfo(this.DebugIniPath);
                        fileInfo.IsReadOnly = false;

                        WritePrivateProfileString("VendorInformation", "DebugLevel", strbValue, this.DebugIniPath);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that determines the debug type, 0 - traffic on the vehicle network, 1 - traffic between adapter and VNIC.
        /// </summary>
        public int DebugMode
        {
            get
            {
                return (this.debugMode);
            }

            set
            {
                if (this.isDebugSupported)
                {
                    // Values other than 0 and 1 are dropped and debugMode keeps its old value.
                    if (value == 0 || value == 1)
                    {
                        this.debugMode = value;

                        if (File.Exists(this.IniPath))
                        {
                            StringBuilder strbValue = new StringBuilder();
                            strbValue.Append(this.debugMode);

                            FileInfo fileInfo = new FileInfo(this.DebugIniPath);
                            fileInfo.IsReadOnly = false;

                            WritePrivateProfileString("VendorInformation", "DebugMode", strbValue, this.DebugIniPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the file name of the ini file (XYZ.ini).
        /// </summary>
        public string IniFile
        {
            get { return Path.ChangeExtension(this.file, ".ini"); }
            set { this.VendorFile = value; }
        }

        /// <summary>
        /// Gets the path (WINDOWS\XYZ.ini) to the ini file.
        /// </summary>
        public string IniPath
        {
            get
            {
                return Path.Combine(Environment.GetEnvironmentVariable("windir"), this.IniFile);
            }
        }

        /// <summary>
        ///  Gets a value indicating whether the vendor API has been initialized
        /// </summary>
        public bool Initialized
        {
            get { return this.initialized; }
        }
       
        /// <summary>
        /// Gets or sets the interpacket delay, in milliseconds violations of this delay will suspend the message
        /// </summary>
        public int J1939InterpacketDelay
        {
            get
            {
                return (this.j1939InterpacketDelay);
            }

            set
            {
                // -1 marks a delay that was missing or unreadable in the debug ini, and while it
                // holds, sets are ignored. Setting -1 therefore blocks every later set. Unlike the
                // debug setters, this one does not depend on isDebugSupported.
                if (this.j1939InterpacketDelay != -1)
                {
                    this.j1939InterpacketDelay = value;

                    if (File.Exists(this.IniPath))
                    {
                        StringBuilder strbValue = new StringBuilder();
                        strbValue.Append(this.j1939InterpacketDelay.ToString());

                        FileInfo fileInfo = new FileInfo(this.DebugIniPath);
                        fileInfo.IsReadOnly = false;

                        WritePrivateProfileString(
                            "VendorInformation",
                            "RTSCTSInterPacketDelay",
                            strbValue,
                            this.DebugIniPath);
                    }
                }
            }
        } 

        /// <summary>
        /// Gets last error that occured while initializing the vendor API.
        /// </summary>
        public RP1210ErrorCodes LastError
        {
            get { return this.lastError; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether zero byte messages should be logged [optional].
        /// </summary>
        public bool LogZeroByteMessages
        {
            get
            {
                return (this.logZeroByteMessages);
            }

            set
            {
                if (this.isDebugSupported)
                {
                    this.logZeroByteMessages = value;

                    if (File.Exists(this.IniPath))
                    {
                        StringBuilder strbValue = new StringBuilder();
                        // True is stored as "0" because the reader treats a DebugRxFilter of 0 as
                        // logging zero-byte messages.
                        strbValue.Append(this.logZeroByteMessages ? "0" : "1");

                        FileInfo fileInfo = new FileInfo(this.DebugIniPath);
                        fileInfo.IsReadOnly = false;

                        WritePrivateProfileString("VendorInformation", "DebugRxFilter", strbValue, this.DebugIniPath);
                    }
                }
            }
        }

        /// <summary>
        /// Gets unique Windows message ID to be used to post a message between the DLL and the application.
        /// </summary>
        public ushort WM_Message
        {
            get { return this.messageStringId; }
        }

        /// <summary>
        /// Gets unique Windows message to be used to post message between the RP1210 DLL and the calling application.
        /// </summary>
        /// <returns>Name of the message.</returns>
        public string MessageString
        {
            get { return this.messageString; }
        }

        /// <summary>
        /// Gets the RP1210 specification implemented by vendor.
        /// </summary>
        public Implementations Rp1210Implementation
        {
            get { return this.rp1210Implementation; }
        }

        /// <summary>
        /// Gets the maximum number of RTS/CTS sessions allowed.
        /// </summary>
        public byte RtsCtsSessions
        {
            get { return this.rtsCtsSessions; }
        }

        /// <summary>
        /// Gets the weight applied for timestamping received message in clock ticks.
        /// </summary>
        /// <remarks>Clock ticks value can be 1, 10, 50, 100, .5 micorseconds. Note this is not required.</remarks>
        public uint TimeStampWeight
        {
            get { return this.timeStampWeight; }
        }

        /// <summary>
        /// Gets or sets the name of the vendor for the vendor API (XYZ).
        /// </summary>
        public string VendorName
        {
            get { return this.vendorName; }
            set { this.vendorName = value; }
        }

        /// <summary>
        /// Gets the version number of the vendor API.
        /// </summary>
        public string Version
        {
            get { return this.version; }
        }

        /// <summary>
        /// Sets up necessary imports of API funtion calls.
        /// </summary>
        /// <param name="hModule">[in] Handle to the module/DLL.</param>
        /// <param name="lpProcName">[in] Name of the API function to find.</param>
        /// <returns>Address of the function, zero if the function was not found.</returns>
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        public static extern int GetProcAddress(uint hModule, string lpProcName);

        /// <summary>
        /// Frees a handle to a DLL opened using the LoadLibrary function.
        /// </summary>
        /// <param name="hDLL">[in] Handle of the DLL to free.</param>
        /// <returns>True if the close was successful.</returns>
        [DllImport("KERNEL32")]
        private static extern bool FreeLibrary(uint hDLL);

        /// <summary>
        /// Gets parameters from a Windows initialization file.
        /// </summary>
        /// <param name="strSection">[in] Section name, in .ini file pass the section name inside of [].</param>
        /// <param name="strKey">[in] Parameter name.</param>
        /// <param name="strDefaultVal">[in] Default value if parameter is not found.</param>
        /// <param name="strValue">[out] Variable to fill with the a value associated with the parameter.</param>
        /// <param name="uiBuffSize">[in] Size of buffer to fill.</param>
        /// <param name="strFileName">[in] Name of the ini file.</param>
        /// <returns>Number of byte written to the buffer.</returns>
        [DllImport("KERNEL32")]
        private static extern uint GetPrivateProfileString(
           string strSection,
           string strKey,
           string strDefaultVal,
           StringBuilder strValue,
           uint uiBuffSize,
           string strFileName);

        /// <summary>
        /// Writes the parameter (strKey) with a value (strValue).
        /// </summary>
        /// <param name="strSection">[in] Section name, in .ini file pass the section name inside of [].</param>
        /// <param name="strKey">[in] Parameter name.</param>
        /// <param name="strValue">[in] Variable the value containing the value to write to the parameter.</param>
        /// <param name="strFileName">[in] Name of the ini file.</param>
        /// <returns>Nonzero if successful.</returns>
        [DllImport("KERNEL32")]
        private static extern uint WritePrivateProfileString(
           string strSection,
           string strKey,
           StringBuilder strValue,
           string strFileName);

        /// <summary>
        /// Loads the specified module into the address space of the calling process.
        /// </summary>
        /// <param name="strDLLName">[in] Name of Library to load.</param>
        /// <returns>Returns a value greater then zero if the call is successful.</returns>
        [DllImport("KERNEL32")]
        private static extern uint LoadLibrary(string strDLLName);

        /// <summary>
        /// Defines a new window message that is guaranteed to be unique throughout the system.
        /// </summary>
        /// <param name="strMsg">[in] Message to register a message ID to.</param>
        /// <returns>Unique Windows message handle or zero if failed.</returns>
        [DllImport("User32")]
        private static extern ushort RegisterWindowMessage(string strMsg);

        /// <summary>
        /// Releases resources used by this class.
        /// </summary>
        public void Dispose()
        {
            // Call private Dispose function to release resources. Specify TRUE to release
            // managed and unmanaged resources.
            this.Dispose(true);
        }

        /// <summary>
        /// Closes the DLL connection and cleans up resources used by the class.
        /// </summary>
        public void Close()
        {
            if (this.hDLL != 0)
            {
                VendorAPI.FreeLibrary(this.hDLL);
            }

            // Disposing lib frees the DLL that Initialize loaded.
            if (this.lib != null)
            {
                this.lib.Dispose();
            }

            // file, vendorName and the debug settings are not reset here, so the instance keeps
            // them after Close.
            this.InitDataMembers();
        }

        /// <summary>
        /// Used to perform device I/O control functions.
        /// </summary>
        /// <param name="hwndClient">[in] Client ID from RP1210_ClientConnect.</param>
        /// <param name="ioctlID">[in] Control command to be performed, Look in RP1210.h for list.</param>
        /// <param name="List">[in][out] List of configuration structures to issue in the command.</param>
        /// <returns>Returns zero if no errors occurred.</returns>
        public short DoIoctl(short hwndClient, uint ioctlID, ref Config[] List)
        {
            short returnValue = 0;

            // Each Config is two uints, 8 bytes, and the entries are written back to back. Three
            // entries take 24 bytes at offsets 0, 8 and 16. ConfigList is a count followed by a
            // pointer, so its size follows the pointer width of the process.
            int sConfigSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Config));
            int sConfigListSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ConfigList));

            // Allocate contiguous memory to hold the list of configuration structure being sent.
            IntPtr firstParam = System.Runtime.InteropServices.Marshal.AllocHGlobal(sConfigSize * List.Length);

            // An empty array allocates a zero-length block and sends NumParams 0. A null array
            // throws before any allocation.
            for (int x = 0; x < List.Length; x++)
            {
                // Marshal the list of configuration structures that will be sent to the adapter in this command.
                System.Runtime.InteropServices.Marshal.StructureToPtr(
                    List[x],
                    IntPtr.Add(firstParam, x * sConfigSize),
                    true);
            }

            ConfigList loadedConfigList = new ConfigList();
            loadedConfigList.NumParams = (uint)List.Length;

            // Save the address of the first element.
            loadedConfigList.ListPtr = firstParam;

            // Allocate global memory to hold the header for the [ConfigList] structure.
            IntPtr secondParam = System.Runtime.InteropServices.Marshal.AllocHGlobal(sConfigListSize);

            // Marshal the structure to unmanaged memory.
            System.Runtime.InteropServices.Marshal.StructureToPtr(loadedConfigList, secondParam, true);

            try
            {
                // The driver gets a pointer to the ConfigList header as its first parameter and zero
                // as the second. It reaches the Config array through ListPtr.
                returnValue = this.rp1210_Ioctl.Invoke(hwndClient, ioctlID, secondParam, IntPtr.Zero);

                // Look to see if values were stored in the Config structures and save them.
                if (returnValue == 0)
                {
                    ConfigList returnedConfigList =
                        (ConfigList)System.Runtime.InteropServices.Marshal.PtrToStructure(
                            secondParam,
                            typeof(ConfigList));

                    // Entries are copied back only on success, so values the driver wrote into the
                    // unmanaged array replace the caller's elements. On failure, List keeps what the
                    // caller passed in.
                    for (int x = 0; x < List.Length; x++)
                    {
                        List[x] = (Config)System.Runtime.InteropServices.Marshal.PtrToStructure(
                            IntPtr.Add(firstParam, x * sConfigSize),
                            typeof(Config));
                    }
                }
            }
            finally
            {
                // Free global memory used to marshal data to the I/O control function.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(firstParam);
                // Both blocks are freed whatever the driver returned, and when the call throws.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(secondParam);
            }

            return returnValue;
        }

        /// <summary>
        /// Initializes the data members to default valuess.
        /// </summary>
        private void InitDataMembers()
        {
            // j1939InterpacketDelay and the debug fields are not touched and survive Close. The
            // RP1210 level read from the ini does not survive and falls back to RP1210A.
            this.hDLL = 0;
            this.messageString = string.Empty;
            this.errorString = string.Empty;
            this.version = string.Empty;
            this.autoDetectCapable = string.Empty;
            this.timeStampWeight = 1;
            this.rtsCtsSessions = 0;
            this.initialized = false;
            this.messageStringId = 0;
            this.errorStringId = 0;

            this.supportedDevices.Clear();
            this.supportedProtocols.Clear();
            this.lastError = RP1210ErrorCodes.NO_ERRORS;
            this.rp1210Implementation = Implementations.RP1210A;

            this.rp1210_ClientConnect = null;
            this.rp1210_ClientDisconnect = null;
            this.rp1210_SendMessage = null;
            this.rp1210_ReadMessage = null;
            this.rp1210_SendCommand = null;
            this.rp1210_Ioctl = null;
            this.rp1210_ReadVersion = null;
            this.rp1210_GetErrorMsg = null;
            this.rp1210_GetHardwareStatus = null;
            this.rp1210_ReadDetailedVersion = null;
        }
                
        /// <summary>
        /// Gets string representation of the vendor API.
        /// </summary>
        /// <returns>
        /// String representation of the vendor API name and file name.
        /// </returns>
        public override string ToString()
        {
            return this.vendorName + " - " + this.VendorFile.ToUpper();
        }

        /// <summary>
        /// Initializs the vendor API.
        /// </summary>
        /// <returns>Error code, OK if successful.</returns>
        public RP1210ErrorCodes Initialize()
        {
            StringBuilder strbBuffer = new StringBuilder(VendorAPI.INI_BUFFER_SIZE);
            
            this.lastError = RP1210ErrorCodes.NO_ERRORS;
            
            // Calls after a success return at once, without reloading the DLL or rereading the
            // ini.
            if (this.initialized)
            {
                return RP1210ErrorCodes.NO_ERRORS;
            }

            if (string.IsNullOrEmpty(this.file))
            {
                return this.lastError = RP1210ErrorCodes.API_VENDOR_FILE_NOT_PROVIDED;
            }

            // The DLL is expected in System32 and the ini directly in the Windows directory. Both
            // are checked before any load attempt.
            if (!File.Exists(Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "System32"), this.ApiFile)))
            {
                return this.lastError = RP1210ErrorCodes.API_VENDOR_DLL_NOT_FOUND;
            }

            if (!File.Exists(Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), this.IniFile)))
            {
                return this.lastError = RP1210ErrorCodes.API_INI_FILE_NOT_FOUND;
            }

            // An empty device list means GetConfigs failed or Close has run.
            if (this.supportedDevices.Count == 0)
            {
                return this.lastError = RP1210ErrorCodes.API_FUNCTIONS_NOT_INITIALIZED;
            }

            // Attempt to access the API implementation DLL
            this.lib = new ExplicitlyLoadedDLL(this.ApiFile);

            // When a required export is missing, this returns with initialized still false, and a
            // later call repeats the whole sequence.
            this.lastError = this.PopulateDelegates();
            if (this.lastError != RP1210ErrorCodes.NO_ERRORS)
            {
                return this.lastError;
            }

            // If the RP1210 standard is 1210B, but RP1210_ReadDetailedVersion is not supported, then dispose of the DLL and get out.
            if (this.rp1210Implementation == Implementations.RP1210B && this.rp1210_ReadDetailedVersion == null)
            {
                // Only RP1210B requires RP1210_ReadDetailedVersion. For A and C, a missing export
                // leaves the delegate null and the wrapper reports INVALID_FUNCTION_POINTER_NULL.
                this.Close();
                return this.lastError = RP1210ErrorCodes.APT_RP1210B_DETAILED_VERSION_NOT_SUPPORTED;
            }

            if (GetPrivateProfileString("VendorInformation", "TimeStampWeight", "1", strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
            {
                try
                {
                    this.timeStampWeight = uint.Parse(strbBuffer.ToString());
                }
                catch (OverflowException)
                {
                    this.timeStampWeight = 1;
                }
                catch (FormatException)
                {
                    this.timeStampWeight = 1;
                }
            }

            // A missing key returns the default "0", a count of one, so a message named "0" is
            // registered. messageString stays empty only when the key is present with an empty
            // value.
            if (GetPrivateProfileString("VendorInformation", "MessageString", "0", strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) == 0)
            {
                this.messageString = string.Empty;
                this.messageStringId = 0;
            }
            else
            {
                this.messageString = strbBuffer.ToString();
                // RegisterWindowMessage gives the same ID to every caller that registers the same
                // string, which is how the DLL and this application agree on it. IDs lie in 0xC000
                // to 0xFFFF, which fits a ushort, and 0 means registration failed.
                this.messageStringId = VendorAPI.RegisterWindowMessage(this.messageString);
            }

            // The same default rule as MessageString applies, so a missing ErrorString key
            // registers "0".
            if (VendorAPI.GetPrivateProfileString("VendorInformation", "ErrorString", "0", strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) == 0)
            {
                this.errorString = string.Empty;
                this.errorStringId = 0;
            }
            else
            {
                this.errorString = strbBuffer.ToString();
                this.errorStringId = VendorAPI.RegisterWindowMessage(this.errorString);
            }

            // This is set only after every step above succeeds, so any early return leaves the
            // instance uninitialized.
            this.initialized = true;

            return this.lastError;
        }

        /// <summary>
        /// Gets the pointers to the functions of the loaded DLL.
        /// </summary>
        /// <returns>Error that occurred during initialization.</returns>
        private RP1210ErrorCodes PopulateDelegates()
        {
            this.rp1210_ClientConnect = this.CreateDelegateForLibraryFunction(
                "RP1210_ClientConnect",
                typeof(RP1210_ClientConnect_Delegate)) as RP1210_ClientConnect_Delegate;

            this.rp1210_ClientDisconnect = this.CreateDelegateForLibraryFunction(
                "RP1210_ClientDisconnect",
                typeof(RP1210_ClientDisconnect_Delegate)) as RP1210_ClientDisconnect_Delegate;

            this.rp1210_SendMessage = this.CreateDelegateForLibraryFunction(
                "RP1210_SendMessage",
                typeof(RP1210_SendMessage_Delegate)) as RP1210_SendMessage_Delegate;

            this.rp1210_ReadMessage = this.CreateDelegateForLibraryFunction(
                "RP1210_ReadMessage",
                typeof(RP1210_ReadMessage_Delegate)) as RP1210_ReadMessage_Delegate;

            this.rp1210_SendCommand = this.CreateDelegateForLibraryFunction(
                "RP1210_SendCommand",
                typeof(RP1210_SendCommand_Delegate)) as RP1210_SendCommand_Delegate;

            this.rp1210_Ioctl = this.CreateDelegateForLibraryFunction(
                "RP1210_Ioctl",
                typeof(RP1210_Ioctl_Delegate)) as RP1210_Ioctl_Delegate;

            this.rp1210_ReadVersion = this.CreateDelegateForLibraryFunction(
                "RP1210_ReadVersion",
                typeof(RP1210_ReadVersion_Delegate)) as RP1210_ReadVersion_Delegate;

            this.rp1210_GetErrorMsg = this.CreateDelegateForLibraryFunction(
                "RP1210_GetErrorMsg",
                typeof(RP1210_GetErrorMsg_Delegate)) as RP1210_GetErrorMsg_Delegate;

            this.rp1210_GetHardwareStatus = this.CreateDelegateForLibraryFunction(
                "RP1210_GetHardwareStatus",
                typeof(RP1210_GetHardwareStatus_Delegate)) as RP1210_GetHardwareStatus_Delegate;

            this.rp1210_ReadDetailedVersion = this.CreateDelegateForLibraryFunction(
                "RP1210_ReadDetailedVersion",
                typeof(RP1210_ReadDetailedVersion_Delegate)) as RP1210_ReadDetailedVersion_Delegate;

            // The eight exports listed here are required, while RP1210_Ioctl and
            // RP1210_ReadDetailedVersion are optional. Delegates that were already resolved stay
            // assigned when this check fails.
            if (this.rp1210_ClientConnect == null
                || this.rp1210_ClientDisconnect == null
                || this.rp1210_SendMessage == null
                || this.rp1210_ReadMessage == null
                || this.rp1210_SendCommand == null
                || this.rp1210_ReadVersion == null
                || this.rp1210_GetErrorMsg == null
                || this.rp1210_GetHardwareStatus == null)
            {
                return RP1210ErrorCodes.API_FUNCTIONS_NOT_INITIALIZED;
            }
            else
            {
                return RP1210ErrorCodes.NO_ERRORS;
            }
        }

        /// <summary>
        /// Creates the delegate for library function.
        /// </summary>
        /// <param name="function_name">Name of the function.</param>
        /// <param name="delegate_type">Type of the delegate.</param>
        /// <returns>Created delegate for a library function, null if function cannot be found.</returns>
        protected System.Delegate CreateDelegateForLibraryFunction(string function_name, Type delegate_type)
        {
            // lib must be assigned before this runs. Initialize sets it just before
            // PopulateDelegates.
            IntPtr function_ptr = this.lib.GetProcAddress(function_name);
            if (function_ptr == IntPtr.Zero)
            {
                return null;
            }

            // The delegate calls straight into the loaded DLL, so it is usable only while lib
            // stays loaded.
            return Marshal.GetDelegateForFunctionPointer(function_ptr, delegate_type);
        }

        /// <summary>
        /// Gets devices and protocol bounded by the vendor API and adds them to the supported device and protocol lists.
        /// </summary>
        /// <returns>Error found during ini file processing.</returns>
        private RP1210ErrorCodes GetConfigs()
        {
            StringBuilder strbBuffer = new StringBuilder(VendorAPI.INI_BUFFER_SIZE);
            this.lastError = RP1210ErrorCodes.NO_ERRORS;

            // A missing Devices or Protocols key reports API_INI_FILE_NOT_FOUND, the same code as
            // a missing file.
            if (VendorAPI.GetPrivateProfileString("VendorInformation", "Devices", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) == 0)
            {
                return this.lastError = RP1210ErrorCodes.API_INI_FILE_NOT_FOUND;
            }

            if (strbBuffer.Length == 0)
            {
                return this.lastError = RP1210ErrorCodes.API_NO_DEVICES_SUPPORTED;
            }

            // "1,2,3" splits into three ids. An empty entry, such as one left by a trailing comma,
            // throws FormatException at the parse below.
            string[] deviceIDList = strbBuffer.ToString().Split(',');

            /// Fill the device list for the API, get the descriptions of the devices as well.
            foreach (string deviceId in deviceIDList)
            {
                string deviceDescription;
                if (VendorAPI.GetPrivateProfileString("DeviceInformation" + deviceId, "DeviceDescription", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
                {
                    deviceDescription = strbBuffer.ToString();
                }
                else
                {
                    deviceDescription = string.Empty;
                }

                this.supportedDevices.Add(new Device(ushort.Parse(deviceId), deviceDescription, this, null));
            }

            if (VendorAPI.GetPrivateProfileString("VendorInformation", "Protocols", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) == 0)
            {
                return this.lastError = RP1210ErrorCodes.API_INI_FILE_NOT_FOUND;
            }

            if (strbBuffer.Length == 0)
            {
                return this.lastError = RP1210ErrorCodes.API_NO_PROTOCOLS_SUPPORTED;
            }

            string[] protocolIDList = strbBuffer.ToString().Split(',');

            List<Device> protocolDevices = new List<Device>();

            /// Fill the protocol list for the API, get the descriptions of the protocol as well.
            foreach (string protocolId in protocolIDList)
            {
                string protocolDescription;
                if (VendorAPI.GetPrivateProfileString("ProtocolInformation" + protocolId, "ProtocolDescription", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
                {
                    protocolDescription = strbBuffer.ToString();
                }
                else
                {
                    protocolDescription = string.Empty;
                }

                string protocolString;
                if (VendorAPI.GetPrivateProfileString("ProtocolInformation" + protocolId, "ProtocolString", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
                {
                    protocolString = strbBuffer.ToString();
                }
                else
                {
                    protocolString = string.Empty;
                }

                // The list is reused across protocols, so a protocol without this key gets none.
                protocolDevices.Clear();

                // To track all available devices for a specific protocol.
                if (VendorAPI.GetPrivateProfileString("ProtocolInformation" + protocolId, "Devices", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
                {
                    string[] protocolDeviceID = strbBuffer.ToString().Split(',');

                    foreach (string deviceId in protocolDeviceID)
                    {
                        ushort deviceNumber = ushort.Parse(deviceId);

                        // A device id that is not listed under VendorInformation Devices is
                        // skipped, and only the first matching device is taken.
                        for (int x = 0; x < this.supportedDevices.Count; x++)
                        {
                            if (deviceNumber == this.supportedDevices[x].DeviceID)
                            {
                                protocolDevices.Add(this.supportedDevices[x]);
                                break;
                            }
                        }
                    }
                }

                // ToArray gives each Protocol its own copy, so later changes to protocolDevices do
                // not reach it.
                this.supportedProtocols.Add(new Protocol(ushort.Parse(protocolId), protocolString, protocolDescription, protocolDevices.ToArray()));
            }

            // Add each device in the supported device list all the protocols that they support, based on device and protocol
            // lists populated above.
            for (int i = 0; i < this.supportedDevices.Count; i++)
            {
                // Each device gets its own new Protocol copy for every protocol that lists it. An
                // exception for one pair is discarded and the loop goes on.
                for (int j = 0; j < this.supportedProtocols.Count; j++)
                {
                    try
                    {
                        foreach (Device device in this.supportedProtocols[j].GetSupportedDevices())
                        {
                            if (device.DeviceID == this.supportedDevices[i].DeviceID)
                            {
                                this.supportedDevices[i].AddProtocolToList(new Protocol(this.supportedProtocols[j].ProtocolID, this.supportedProtocols[j].ProtocolString, this.supportedProtocols[j].Description, this.supportedProtocols[j].GetSupportedDevices()));
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Only the early returns set an error, so reaching this line yields NO_ERRORS.
            return this.lastError;
        }

        /// <summary>
        /// Reads in data from the vendor INI file.
        /// </summary>
        private void ReadDataFromVendorIni()
        {
            StringBuilder strbBuffer = new StringBuilder(VendorAPI.INI_BUFFER_SIZE);

            // IniFile is a bare file name, so GetPrivateProfileString looks for it in the Windows
            // directory. Name is required. Without it the remaining keys here are skipped, the
            // implementation stays RP1210A, and debugIniFile stays empty, so debug settings come
            // from the vendor ini.
            if (VendorAPI.GetPrivateProfileString("VendorInformation", "Name", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
            {
                this.vendorName = strbBuffer.ToString();
            }
            else
            {
                this.lastError = RP1210ErrorCodes.API_VENDOR_INI_FILE_NOT_FOUND;
                return;
            }

            strbBuffer.Length = 0;

            // A missing key reads as "A". Case is ignored, "D" maps to RP1210C as well, and any
            // unknown value becomes RP1210A.
            if (VendorAPI.GetPrivateProfileString("VendorInformation", "RP1210", "A", strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
            {
                switch (strbBuffer.ToString().ToUpper())
                {
                    case "B":
                        this.rp1210Implementation = Implementations.RP1210B;
                        break;

                    case "C":
                        this.rp1210Implementation = Implementations.RP1210C;
                        break;

                    case "D":
                        this.rp1210Implementation = Implementations.RP1210C;
                        break;

                    case "A":
                    default:
                        this.rp1210Implementation = Implementations.RP1210A;
                        break;
                }
            }

            strbBuffer.Length = 0;

            if (VendorAPI.GetPrivateProfileString("VendorInformation", "Version", "n/a", strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
            {
                this.version = strbBuffer.ToString();
            }

            strbBuffer.Length = 0;

            // A missing key stores "n/a". autoDetectCapable stays empty only when the key is
            // present with no value.
            if (VendorAPI.GetPrivateProfileString("VendorInformation", "AutoDetectCapable", "n/a", strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
            {
                this.autoDetectCapable = strbBuffer.ToString();
            }

            strbBuffer.Length = 0;

            if (VendorAPI.GetPrivateProfileString("VendorInformation", "NumberOfRTSCTSSessions", "1", strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
            {
                // byte.Parse accepts 0 to 255. A non-numeric value or a larger number throws out
                // of the constructor. A missing key reads as 1.
                this.rtsCtsSessions = byte.Parse(strbBuffer.ToString());
            }

            strbBuffer.Length = 0;

            // If the debug ini file is not specified then store the debug data in the regular vendor ini file
            if (VendorAPI.GetPrivateProfileString("VendorInformation", "DebugIni", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.IniFile) > 0)
            {
                // DebugIniPath resolves a named debug ini under the common application data
                // folder. When this stays empty, debug keys are read from and written to the
                // vendor ini.
                this.debugIniFile = strbBuffer.ToString();
            }
        }

        /// <summary>
        /// Reads data from the vendor Debug INI file. Note this is done to alow historical vendor ini files to remain unchanged in terms of debug logging.
        /// </summary>
        private void ReadDatafromDebugIni()
        {
            StringBuilder strbBuffer = new StringBuilder(VendorAPI.INI_BUFFER_SIZE);

            strbBuffer.Length = 0;

            // Whether DebugLevel is present is the only thing that decides isDebugSupported.
            // DebugFile, DebugFileSize and DebugMode are read only when it is set. DebugRxFilter
            // and RTSCTSInterPacketDelay are read either way. A non-numeric DebugLevel throws out
            // of the constructor.
            if (VendorAPI.GetPrivateProfileString("VendorInformation", "DebugLevel", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.DebugIniPath) > 0)
            {
                this.debugLevel = int.Parse(strbBuffer.ToString());
                this.isDebugSupported = true;
            }
            else
            {
                this.debugLevel = -1;
                this.isDebugSupported = false;
            }

            strbBuffer.Length = 0;

            if (VendorAPI.GetPrivateProfileString("VendorInformation", "DebugFile", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.DebugIniPath) > 0 && this.isDebugSupported)
            {
                this.debugFile = strbBuffer.ToString();
            }
            else
            {
                this.debugFile = string.Empty;
            }

            strbBuffer.Length = 0;

            if (VendorAPI.GetPrivateProfileString("VendorInformation", "DebugFileSize", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.DebugIniPath) > 0 && this.isDebugSupported)
            {
                this.debugFileSize = strbBuffer.ToString();
            }
            else
            {
                this.debugFileSize = string.Empty;
            }

            strbBuffer.Length = 0;

            if (VendorAPI.GetPrivateProfileString("VendorInformation", "DebugRxFilter", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.DebugIniPath) > 0)
            {
                byte rxFilter = 0;
                // A non-numeric value or 0 turns on logging of zero-byte messages. Any other byte
                // value turns it off, and a missing key leaves it off. The LogZeroByteMessages
                // setter writes the same mapping back, "0" for true.
                if (!byte.TryParse(strbBuffer.ToString(), out rxFilter))
                {
                    this.logZeroByteMessages = true;
                }
                else
                {
                    this.logZeroByteMessages = rxFilter == 0;
                }
            }
            else
            {
                this.logZeroByteMessages = false;
            }

            strbBuffer.Length = 0;

            if (VendorAPI.GetPrivateProfileString("VendorInformation", "DebugMode", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.DebugIniPath) > 0 && this.isDebugSupported)
            {
                // The parse writes straight into the field. Values other than 0 and 1 are kept as
                // read, unlike the setter, which accepts only those two.
                if (!int.TryParse(strbBuffer.ToString(), out this.debugMode))
                {
                    this.debugMode = -1;
                }
            }
            else
            {
                this.debugMode = -1;
            }

            strbBuffer.Length = 0;

            if (VendorAPI.GetPrivateProfileString("VendorInformation", "RTSCTSInterPacketDelay", string.Empty, strbBuffer, (uint)strbBuffer.Capacity, this.DebugIniPath) > 0)
            {
                // A value of -1, from a missing or non-numeric entry, also turns the
                // J1939InterpacketDelay setter into a no-op.
                if (!int.TryParse(strbBuffer.ToString(), out this.j1939InterpacketDelay))
                {
                    this.j1939InterpacketDelay = -1;
                }
            }
            else
            {
                this.j1939InterpacketDelay = -1;
            }
        }

        /// <summary>
        /// Throws appropriate exceptions if the function fails a test.
        /// </summary>
        /// <param name="del">Delegate to check.</param>
        protected void CheckFunction(Delegate del)
        {
            // The handle is checked before the delegate, so a missing DLL is reported ahead of a
            // missing export.
            if (this.lib == null || this.lib.IsInvalid)
            {
                throw new InvalidOperationException("RP1210 implementation DLL is not loaded.");
            }
            else if (this.lib.IsClosed)
            {
                throw new ObjectDisposedException("handle to RP1210 implementation DLL");
            }
            else if (del == null)
            {
                throw new InvalidOperationException("Function was not found in RP1210 implementation DLL.");
            }
        }

        /// <summary>
        /// This function takes a single API message and returns a formatted string representing the message in either decimal or hex.
        /// This function is NOT required for use in an API implementation as the API has no need to return a string to the calling
        /// application.  It can be used however.  This implementation simply takes each byte in
        /// a message, copies it to a string, pads it to ensure that it is either 2 characters in hex, or 3 characters in decimal
        /// and then adds it to the end of the string.
        /// </summary>
        /// <returns>String representation of the raw Rp1210 message.</returns>
        /// <param name="bIncludeTimeStamp">[in] Include timestamp at the beginning of message.</param>
        /// <param name="bHex">[in] Flag to denote whether message should be hex or decimal.</param>
        /// <param name="bEchoByte">[in] Flag to denote whether appended echo byte exists in Rp1210 API message.</param>
        /// <param name="byMsg">[in] The Rp1210 API message.</param>
        /// <param name="sMsgLength">[in] Number of bytes in the Rp1210 API message.</param>
        public string FormatMessage(bool bIncludeTimeStamp, bool bHex, bool bEchoByte, byte[] byMsg, short sMsgLength)
        {
            string strByte;
            StringBuilder strTemp = new StringBuilder();

            // The first four bytes are a big-endian tick count. It is scaled by timeStampWeight /
            // 1000 and truncated to whole milliseconds. With weight 1000, the raw bytes 00 38 CE
            // FC (3,723,004) give 3,723,004 ms and print as "@01:02:03.0040: ". With the default
            // weight 1, the same bytes give 3,723 ms and print as "@00:00:03.7235: ". The buffer
            // must hold at least four bytes, because these reads sit outside the try below.
            if (bIncludeTimeStamp)
            {
                // Convert the 4 timestamp bytes (first four) into an unsigned integer.
                UInt32 rawValue = (UInt32)((byMsg[0] << 24) | (byMsg[1] << 16) | (byMsg[2] << 8) | byMsg[3]);

                // Sepcs for RP1210B call for 1ms resolution.
                double clockTicksPerMillisecond = this.timeStampWeight / 1000.0d;

                // Chop off the fraction by type casting it to a uint.
                uint elapsedMilliseconds = (uint)(rawValue * clockTicksPerMillisecond);

                // number of hours is messages total elapsed time divided by the number of
                // milliseconds in an hour.
                ushort hours = (ushort)(elapsedMilliseconds / (1000 * 60 * 60));

                // the remainder of the messages elapsed time divided by the number of milliseconds
                // in a minute wiill give us the number of whole minutes the message is in.
                ushort minutes = (ushort)((elapsedMilliseconds / (1000 * 60)) % 60);

                // take the remainder of the messages elapsed time divided by the number of milliseconds
                // in an second wiill give us the number of whole seconds the message is in.
                ushort seconds = (ushort)((elapsedMilliseconds / 1000) % 60);

                // finally the reminder of the number divided by 1000 will give the remaining milliseconds
                // that cannot be broken up into a minute or hour.
                ushort milliseconds = (ushort)(elapsedMilliseconds % 1000);

                // Hours are not wrapped at 24, and PadLeft never truncates, so 100 or more hours
                // print as three digits.
                string formattedHours = string.Format("{0:G}", hours);
                string formattedMinutes = string.Format("{0:G}", minutes);
                string formattedSeconds = string.Format("{0:G}", seconds);
                string formattedMilliseconds = string.Format("{0:G}", milliseconds);
                
                // This digit follows the parity of the whole millisecond count: "5" when it is odd
                // and "0" when it is even. It is not taken from any part of a millisecond.
                string hundredMicrosecondTick = ((elapsedMilliseconds & 1) > 0) ? "5" : "0"; // Bit bang of LSB is in the 100us.
                
                // Pad the values and format.
                strTemp.Append(
                    "@" + formattedHours.PadLeft(2, '0') + ":"
                    + formattedMinutes.PadLeft(2, '0') + ":"
                    + formattedSeconds.PadLeft(2, '0') + "."
                    + formattedMilliseconds.PadLeft(3, '0')
                    + hundredMicrosecondTick + ": ");
            }

            // format the remainder of the message and add it to the string.
            for (int x = bEchoByte ? 5 : 4; x < sMsgLength; x++)
            {
                // Data bytes start right after the 4-byte timestamp, or at index 5 when an echo
                // byte follows it. sMsgLength counts the whole buffer, header included. For
                // sMsgLength 7 with no echo, bytes 4 to 6 are printed, for example "0A  FF  01" in
                // hex or "010  255  001" in decimal. A length of 4 or less prints no data bytes.
                try
                {
                    if (bHex)
                    {
                        strByte = string.Format("{0:X}", byMsg[x]);
                        strTemp.Append(strByte.PadLeft(2, '0'));
                    }
                    else
                    {
                        strByte = byMsg[x].ToString();
                        strTemp.Append(strByte.PadLeft(3, '0'));
                    }
                }
                catch
                {
                    // An index past the end of the array lands here, and the whole result comes
                    // back empty, timestamp included.
                    strTemp.Length = 0;
                    return string.Empty;
                }

                // Two spaces go only between bytes, so the string never ends with a separator.
                if (x < sMsgLength - 1)
                {
                    strTemp.Append("  "); // append two spaces between hex byte values.
                }
            }

            return strTemp.ToString();
        }
        
        /// <summary>
        /// Releases resources used by this object.
        /// </summary>
        /// <param name="disposing">True to release allocated resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Release resources used by this object if deterministic release.
            if (disposing && this.lib != null)
            {
                // Only lib is released here; freeing hDLL and resetting members is left to Close.
                this.lib.Dispose();
            }
        }

        /// <summary>
        /// Get a list of devices that this vendor API supports.
        /// </summary>
        /// <returns>An array of Device objects.</returns>
        public Device[] GetSupportedDevicesList()
        {
            return this.supportedDevices.ToArray();
        }

        /// <summary>
        /// Get a list of protocols that this vendor API supports.
        /// </summary>
        /// <returns>An array of Protocol objects.</returns>
        public Protocol[] GetSupportedProtocolsList()
        {
            return this.supportedProtocols.ToArray();
        }

        /// <summary>
        /// Removes the device from the vendor API supported device list.
        /// </summary>
        /// <param name="device">Device to be removed from the API supported device list.</param>
        public void RemoveDevice(Device device)
        {
            this.supportedDevices.Remove(device);
        }

        /// <summary>
        /// Removes the device from the vendor API supported device at the index
        /// </summary>
        /// <param name="index">A zero-based index of the item to remove.</param>
        public void RemoveDevice(int index)
        {
            if (index < 0 || index >= this.supportedDevices.Count)
            {
                // An out-of-range index is ignored rather than thrown.
                return;
            }

            this.supportedDevices.RemoveAt(index);
        }

        /// <summary>
        /// Removes the protocol from the vendor API supported protocol list.
        /// </summary>
        /// <param name="protocol">Protocol to be removed from the API supported protocol list.</param>
        public void RemoveProtocol(Protocol protocol)
        {
            this.supportedProtocols.Remove(protocol);
        }

        /// <summary>
        /// Removes the protocol from the vendor API supported protocol list at the index
        /// </summary>
        /// <param name="index">A zero-based index of the item to remove.</param>
        public void RemoveProtocol(int index)
        {
            if (index < 0 || index >= this.supportedProtocols.Count)
            {
                // An out-of-range index is ignored rather than thrown.
                return;
            }

            this.supportedProtocols.RemoveAt(index);
        }

        /// <summary>
        /// This is where the client application informs RP1210 which Adapter type it wants to use.This is also where the client application informs RP1210 what protocol it wants to use.
        /// </summary>
        /// <param name="hwndClient">The window handle of the client calling this function.</param>
        /// <param name="sDeviceID">This tells the API what type of hardware that it wants to connect to - every vendor has a different ID for their hardware- go look them up.</param>
        /// <param name="strProtocol">The string ID of the Protocol. When the client application connects to an adapter, it needs to tell the adapter what protocol it wants to use. Example: J1939:Baud = AUTO.</param>
        /// <param name="iTxBufferSize">How big of a transmit message buffer to allocate.</param>
        /// <param name="iRxBufferSize"> How big of a receive message buffer to allocate in the DLL.</param>
        /// <param name="sIsAppPacketizingIncomingMsgs">If the adapter has the ability to packetize incoming messages, this tells the DLL to either give out the raw incoming or package them up for the application.</param>
        /// <returns>An API based Client ID on success, ERR_DEVICE_IN_USE if you try to lay claim to a device that's already in the communication channel, and ERR_RESOURCE_IN_USE if you try to make a client connection if one has already exist from this client. If the connection is valid, then this connection ID is used in all further communications.</returns>
        public short RP1210_ClientConnect(uint hwndClient, short sDeviceID, string strProtocol, int iTxBufferSize, int iRxBufferSize, short sIsAppPacketizingIncomingMsgs)
        {
            short sClientId = 0;

            // The delegate is called without CheckFunction, so this needs a successful Initialize.
            // Before that, the call throws NullReferenceException.
            try
            {
                // No need to validate input since there is no input
                sClientId = this.rp1210_ClientConnect(hwndClient, sDeviceID, strProtocol, iTxBufferSize, iRxBufferSize, sIsAppPacketizingIncomingMsgs);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sClientId;
        }

        /// <summary>
        /// The purpose of this function is to allow an application to perform IOCtl (Device I/O Controls) to the hardware device in order to make changes that do not relate to sending or receiving messages. Core services are things that all vendors are free to implement. These are as rules created so that applications, written to the core command set, will be able to apply settings that are pertinent to the vehicle communications.
        /// </summary>
        /// <param name="hwndClient">Client ID from RP1210_ClientConnect. </param>
        /// <param name="sCmd">A DLL command; RP1210 core commands have values greater than zero, whereas hardware-specific commands have negative values. Since these commands are not aware of protocols, they should only be used in situations where a protocol is not active. </param>
        /// <param name="arg1">Pointer to the first parameter for the I/O command being performed. </param>
        /// <param name="arg2">Pointer to the second parameter for the I/O command being performed. </param>
        /// <returns>On success will return 0. On error returns negative error value.</returns>
        public short RP1210_Ioctl(short hwndClient, uint sCmd, IntPtr arg1, IntPtr arg2)
        {
            short sNumParams = 0;

            // rp1210_Ioctl is optional in PopulateDelegates, so this can throw
            // NullReferenceException even after Initialize succeeds, when the DLL lacks that
            // export.
            try
            {
                // No need to validate input since there is no input
                sNumParams = this.rp1210_Ioctl(hwndClient, sCmd, arg1, arg2);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sNumParams;
        }
        
        /// <summary>
        /// Termince communications with currently attached hardware device.
        /// </summary>
        /// <param name="sClientID">[in] Client ID from RP1210_ClientConnect.</param>
        /// <returns>
        /// 0 on success, negative error value on failure. Upon success this client ID is not valid for any other functions so clear it in your
        /// application. A failure code ERR_RESOURCE_NOT_OPENED would be returned if you try to close a connection that never existed.You
        /// would get an ERR_HARDWARE_NOT_RESPONDING if you call ClientDisconnect and the device is disconnected from the computer or from the
        /// vehicle connector.
        /// </returns>
        public short RP1210_ClientDisconnect(short sClientID)
        {
            short retVal = 0;

            try
            {
                // No need to validate input since there is no input
                retVal = this.rp1210_ClientDisconnect(sClientID);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            return retVal;
        }

        /// <summary>
        /// This function will send a message out to the vehicle network. It takes the Client ID from RP1210_ClientConnect as the first argument to indicate which hardware to send the message through, a pointer to the message Contents are the next argument, followed by the message size. NotifyStatusOnRx determines if the device sends the sent message back to the application as a received message indicating that the message has been sent to the data link. BlockOnSend determines if the function call is responsible for the sending of the message or if the adapter's will handle the sending of the message. A value of '1' would have the function responsible for the message (blocking) and a value of '0' would not enforce message completion.
        /// </summary>
        /// <param name="sClientID">[in] Client ID from RP1210_ClientConnect.</param>
        /// <param name="byClientMessage">[in] The message that should be sent via adapter.</param>
        /// <param name="sMessageSize">[in] The length of the message in bytes.</param>
        /// <param name="sNotifyStatusOnTx">
        /// [in] Whether or not to echo the transmitted message back into the adapter's receive stream with an echo byte.Setting to
        /// 1 will cause the ReadMessage call to return the sent message along with the echo byte indicating that the message was sent onto the network. 0 won't return this message.
        /// </param>
        /// <param name="sBlockOnSend">
        /// [in] Setting to 1 (blocking set) causes this call to not return until the message has been sent. 0 will cause the
        /// function to return immediately while the DLL waits (asynchronusly) to send the message until it is OK to send.It will be OK
        /// to send when the vehicle network is available.
        /// </param>
        /// <returns>On success, return value is the number of bytes sent. On error returns negative error value.</returns>
        public short RP1210_SendMessage(short sClientID, byte[] byClientMessage, short sMessageSize, short sNotifyStatusOnTx, short sBlockOnSend)
        {
            short sBytesSent = 0;
            
            try
            {
                // No need to validate byClientMessage since there is a check for null in the if and SendMessage should just fail if null is passed in
                if (this.rp1210_SendMessage != null)
                {
                    // Without a loaded SendMessage export, the method returns 0 and sends nothing,
                    // the same value as a zero-byte send.
                    sBytesSent = this.rp1210_SendMessage(
                        sClientID,
                        byClientMessage,
                        sMessageSize,
                        sNotifyStatusOnTx,
                        sBlockOnSend);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sBytesSent;
        }

        /// <summary>
        /// This function will return all messages received by the adapter, (depending on your filter settings).
        /// </summary>
        /// <param name="sClientID">[in] Client ID from RP1210_ClientConnect.</param>
        /// <param name="byAPIMessage">
        /// [out] Buffer that will be filled with the received message.Message format will be [Timestamp][optional echo byte][message].
        /// </param>
        /// <param name="sBufferSize">[in] Indicates the size of the API Message buffer.</param>
        /// <param name="sBlockOnRead">
        /// [in] Setting this to 0 will keep the dll from waiting for a message and will return immediately. A setting of 1 will
        /// put the dll in a mode where it will wait for a message to be available before returning from the call.
        /// </param>
        /// <returns>
        /// On success, return value is positive indicating the number of bytes placed in message buffer. On error, returns a
        /// negative error value.The number returned will always be at LEAST 4 bytes more than the message size because:
        /// Four bytes are the timestamp size.
        /// Some adapters are configured to return the echo bit, if the adapter is configured to return the echo bit then the message size will be 5 bytes more then the message.
        /// </returns>
        public short RP1210_ReadMessage(short sClientID, byte[] byAPIMessage, short sBufferSize, short sBlockOnRead)
        {
            this.CheckFunction(this.rp1210_ReadMessage);

            if (byAPIMessage == null)
            {
                // A null buffer is replaced by a local 128-byte array, and only the byte count
                // then reaches the caller.
                byAPIMessage = new byte[128];
            }

            // The driver is given the array's own length; sBufferSize is not used.
            short sAPIMessageLength = (short)byAPIMessage.Length;

            short sBytesRead = this.rp1210_ReadMessage(sClientID, byAPIMessage, sAPIMessageLength, sBlockOnRead);

            // Check the length of the returned array.
            if ((short)byAPIMessage.Length != sAPIMessageLength)
            {
                // This should not happen.  We should have either gotten an exception or the full buffer back.
                // Still it would be a good idea to throw some sort of exception if we got back an array of an unexpeceted size.
                throw new Exception("Unexpected marshaling behavior for RP1210_ReadMessage.");
            }

            return sBytesRead;
        }
        
        /// <summary>
        /// This function is a RP1210B style command used to control protocol specific ('J1939', 'ISO15765',.... ) behavior.
        /// </summary>
        /// <param name="sCommandNumber">[in] Command number representing what the function is being asked to do. 1000 is the base value. (0-999 reserved for manufacturer specific commands.).</param>
        /// <param name="sClientID">[in] Client ID from RP1210_ClientConnect.</param>
        /// <param name="byClientCommand">[in] Command data to send.</param>
        /// <param name="sMessageSize">[in] The length of the message in bytes.</param>
        /// <returns>On success returns zero. On error returns a negative error value.</returns>
        public short RP1210_SendCommand(short sCommandNumber, short sClientID, byte[] byClientCommand, short sMessageSize)
        {
            short retVal = 0;

            try
            {
                // No need to validate byClientCommand because if invalid, SendCommand should fail or no-op.
                retVal = this.rp1210_SendCommand(
                    sCommandNumber,
                    sClientID,
                    byClientCommand,
                    sMessageSize);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retVal;
        }
        
        /// <summary>
        /// This function will return the major and minor revisions numbers to both the RP1210 DLL and the API specification on which the current status of the DLL is based.
        /// </summary>
        /// <param name="strDLLMajor">[out] API major version number.</param>
        /// <param name="strDLLMinor">[out] API minor version number.</param>
        /// <param name="strAPIMajor">[out] Implementation major version number.</param>
        /// <param name="strAPIMinor">[out] Implementation minor version number.</param>
        /// <returns>On success return value is zero. On error, return value is a negative error value.</returns>
        public short RP1210_ReadVersion(StringBuilder strDLLMajor, StringBuilder strDLLMinor, StringBuilder strAPIMajor, StringBuilder strAPIMinor)
        {
            short retVal = 0;

            try
            {
                // No need to validate any strings because we don't actually use them.
                retVal = this.rp1210_ReadVersion(strDLLMajor, strDLLMinor, strAPIMajor, strAPIMinor);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retVal;
        }

        /// <summary>
        /// This function will return an error message based on error code passed to this function.
        /// </summary>
        /// <param name="sErrorCode">[in] Error code value for which function fails.</param>
        /// <param name="strDescription">[out] Buffer that will be filled with the specific Error Description.</param>
        /// <returns>On success return value is zero. On error, return value is a negative error value.</returns>
        public short RP1210_GetErrorMsg(short sErrorCode, StringBuilder strDescription)
        {
            short retVal = 0;

            try
            {
                // No need to validate any strings because we don't use them.
                retVal = this.rp1210_GetErrorMsg(sErrorCode, strDescription);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retVal;
        }

        /// <summary>
        /// This function will return all Hardware status messages received by the adapter.
        /// </summary>
        /// <param name="sClientID">[in] Client ID from RP1210_ClientConnect.</param>
        /// <param name="byClientInfo">[out] Buffer that will be filled with the Hardware status message.</param>
        /// <param name="sInfoSize">[in] Indicates the size of the ClientInfo buffer. If the size of the ClientInfo buffer is less then the size of the Hardware status message the API shall fill to it's maximum size.</param>
        /// <param name="sBlockOnRequest">[in] Setting this to 0 will keep the dll from waiting for a message and will return immediately. A setting of 1 will put the dll in a mode where it will wait for a message to be available before returning from the call.</param>
        /// <returns>On success, return value is positive indicating the number of bytes placed in Hardware Status buffer. On error, returns a negative error value.</returns>
        public short RP1210_GetHardwareStatus(short sClientID, byte[] byClientInfo, short sInfoSize, short sBlockOnRequest)
        {
            short retVal = 0;
            // Like RP1210_ClientConnect, this needs a successful Initialize, because the delegate
            // is called without a check.
            try
            {
                retVal = this.rp1210_GetHardwareStatus(
                    sClientID,
                    byClientInfo,
                    sInfoSize,
                    sBlockOnRequest);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retVal;
        }

        /// <summary>
        /// This function will return all the detail to the RP1210 files that are installed on the system. This function can only be called while the device is connected.
        /// </summary>
        /// <param name="sClientID">[in] Client ID from RP1210_ClientConnect.</param>
        /// <param name="strAPIVersion">[out] String output to return with the API version.</param>
        /// <param name="strDLLVerison">[out] String output to return with the DLL version.</param>
        /// <param name="strFWVersion">[out] String output to return with the Firmware version.</param>
        /// <returns>Returns 0 if successful. Returns negative if unuccessful.</returns>
        public short RP1210_ReadDetailedVersion(short sClientID, StringBuilder strAPIVersion, StringBuilder strDLLVerison, StringBuilder strFWVersion)
        {
            short retVal = 0;

            try
            {
                // No need to validate any strings because we don't use them.
                if (this.rp1210_ReadDetailedVersion != null)
                {
                    retVal = this.rp1210_ReadDetailedVersion(sClientID, strAPIVersion, strDLLVerison, strFWVersion);
                }
                else
                {
                    // The error code is returned as a short in place of a driver result.
                    retVal = (short)RP1210ErrorCodes.INVALID_FUNCTION_POINTER_NULL;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retVal;
        }

        /// <summary>
        /// This is not an RP1210 API function and is NOT required for use as part of a vendor RP1210 API implementation.
        /// </summary>
        /// <remarks>
        /// This function formats a vendor RP1210 API message for display.
        /// </remarks>
        /// <param name="sClientID">[in] Client ID from RP1210_ClientConnect.</param>
        /// <param name="strbAPIMessage">[out] Interpreted Vendor message.</param>
        /// <param name="sBlockOnRead">[in] Preempt messages if set to TRUE aka 1.</param>
        /// <param name="bIncludeTimeStamp">[in] Include timestamp in message.</param>
        /// <param name="bHex">[in] Message format hex [TRUE aka 1] or [FALSE aka 0] decimal.</param>
        /// <param name="bEchoByte">[in] Include echo byte in message.</param>
        /// <param name="byMsg">[out] Message passed in and filled with the vendor reply message.</param>
        /// <returns>Returns formatted message.</returns>
        public short RP1210_ReadFormattedMsg(short sClientID, StringBuilder strbAPIMessage, short sBlockOnRead, bool bIncludeTimeStamp, bool bHex, bool bEchoByte, byte[] byMsg)
        {
            // The output is cleared first so the caller sees an empty string on every error path.
            // byMsg must not be null here, unlike in RP1210_ReadMessage, because its Length is
            // read first.
            strbAPIMessage.Length = 0;
            this.lastError = RP1210ErrorCodes.NO_ERRORS;

            if (this.rp1210_ReadMessage == null)
            {
                return (short)(this.lastError = RP1210ErrorCodes.API_FUNCTIONS_NOT_INITIALIZED);
            }

            short bytesRx = this.RP1210_ReadMessage(sClientID, byMsg, (short)byMsg.Length, sBlockOnRead);

            // Zero counts as success and is formatted. A negative driver error is returned
            // unchanged, and lastError is not set from it.
            if (bytesRx > -1)
            {
                strbAPIMessage.Append(this.FormatMessage(bIncludeTimeStamp, bHex, bEchoByte, byMsg, bytesRx));
            }

            return bytesRx;
        }

        /// <summary>
        /// This is not an RP1210 API function and is NOT required for use as part of a vendor RP1210 API implementation.
        /// </summary>
        /// <remarks>
        /// This function formats a vendor RP1210 message for transmit.
        /// </remarks>
        /// <param name="sClientID">[in] Client ID from RP1210_ClientConnect.</param>
        /// <param name="strClientMessage">[in] Formatted message to send.</param>
        /// <param name="sNotifyStatusOnTx">[in] Include echo byte in transmitted message.</param>
        /// <param name="sBlockOnSend">[in] Block on Tx.</param>
        /// <param name="bHex">[in] Message format hex [TRUE aka 1] or [FALSE aka 0] decimal.</param>
        /// <returns>Returns sent message.</returns>
        public short RP1210_SendFormattedMsg(short sClientID, string strClientMessage, short sNotifyStatusOnTx, short sBlockOnSend, bool bHex)
        {
            // HexNumber accepts digits without a "0x" prefix. Integer allows a leading sign, but
            // negative values overflow a byte and are rejected below.
            NumberStyles numStyle = bHex ? NumberStyles.HexNumber : NumberStyles.Integer;

            this.lastError = RP1210ErrorCodes.NO_ERRORS;

            if (this.rp1210_SendMessage == null)
            {
                return (short)(this.lastError = RP1210ErrorCodes.API_FUNCTIONS_NOT_INITIALIZED);
            }

            if (strClientMessage.Length == 0)
            {
                return (short)(this.lastError = RP1210ErrorCodes.SEND_COMMAND_MESSAGE_NOT_SENT);
            }

            // The appended space ends the last token, so the loop parses it like the others.
            strClientMessage += " ";

            short separatorIndex = 0;
            short msgBufferIndex = 0;
            string strByte = string.Empty;

            // The string length is an upper bound on the byte count, since each byte takes at
            // least one character plus a space. The unused tail is never sent, because
            // msgBufferIndex is passed as the length.
            byte[] byTxMsg = new byte[strClientMessage.Length];

            do
            {
                // Tokens are split on single spaces. Two spaces in a row give an empty token,
                // which fails byte.Parse and rejects the whole message.
                separatorIndex = (short)strClientMessage.IndexOf(" ");
                if (separatorIndex > -1)
                {
                    strByte = strClientMessage.Substring(0, separatorIndex);

                    // chop off the first number in the message string and go to the next.
                    strClientMessage = strClientMessage.Substring(separatorIndex + 1, strClientMessage.Length - (separatorIndex + 1));

                    // Message has a possibility of containing hex byte values
                    if (bHex)
                    {
                        // Only parse a string representing a hex byte value [0-FF]
                        if (strByte.Length > 2)
                        {
                            // Return unable to send the messsage due to invalid parameter.
                            return (short)(this.lastError = RP1210ErrorCodes.SEND_COMMAND_MESSAGE_NOT_SENT);
                        }
                    }
                    else
                    {
                        // Only parse a string representing a decimal byte value [0-255]
                        if (strByte.Length > 3)
                        {
                            // Return unable to send the messsage due to invalid parameter.
                            return (short)(this.lastError = RP1210ErrorCodes.SEND_COMMAND_MESSAGE_NOT_SENT);
                        }
                    }

                    try
                    {
                        // For example, "0A FF 1" in hex becomes the bytes 0x0A, 0xFF and 0x01 with
                        // a count of 3. "256" in decimal passes the length check but overflows
                        // here.
                        byTxMsg[msgBufferIndex] = byte.Parse(strByte, numStyle);
                    }
                    catch
                    {
                        // Return unable to send due to invalid character.
                        return (short)(this.lastError = RP1210ErrorCodes.SEND_COMMAND_MESSAGE_NOT_SENT);
                    }

                    msgBufferIndex++;
                }
            }
            while (separatorIndex != -1);

            // Every rejection returns before this line, so a partly parsed message never reaches
            // the driver.
            return this.RP1210_SendMessage(sClientID, byTxMsg, msgBufferIndex, sNotifyStatusOnTx, sBlockOnSend);
        }
    }
}
