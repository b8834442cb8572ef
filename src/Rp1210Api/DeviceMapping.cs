namespace Dorvodor.Rp1210Api
{
    /// <summary>
    ///  This enumeration can be used as a device Id to identify the 
    ///  hardware.  This code is also used in the RP121032.INI, along with 
    ///  used as being required device by a protocol.
    /// </summary>
    public enum Devices : int {  
        /// <summary>
        /// These numbers also appear in the INI file, so changing one breaks the mapping to
        /// existing entries.
        /// </summary>
        OTHER             = 0,
	    USBLINK           = 1,
	    USBLINK2          = 2,
        IQLINK            = 3,
        EDL               = 4,
	    EDL3              = 5,
	    INLINE7           = 6,
	    DLA20             = 7,
        USBLINK3          = 8,
	    EDL4              = 9
    } 

    /// <summary>
    ///  This enumeration is used by the validProtocols to specify which protocols
    ///  have been implemented by the hardware.
    /// </summary>
    public enum Protocols : int {
	    /// <summary>
	    /// The protocol numbers index validProtocols, so a new entry must go at the end.
	    /// </summary>
	    None         = 0,
	    J1708        = 1,
	    J1939        = 2,
	    J1850        = 3,
	    J1850_104K   = 4, 
	    J1850_416K   = 5,
	    CAN          = 6,
	    ISO15765	 = 7,
	    ISO15765_J1939 = 8,
	    Other	 = 9
    }

    /// <summary>
    ///  These commands are listed in the order that they appear in the API 
    ///  documentation.
    /// </summary>
    public enum Commands : int {
        /// <summary>
        /// The numbers are command IDs passed to RP1210_SendCommand, so gaps are deliberate and no
        /// value may be renumbered.
        /// </summary>
        RP1210_Reset_Device		= 0,
	    RP1210_Set_All_Filters_States_to_Pass = 3,
	    RP1210_Set_Message_Filtering_For_J1939 = 4,
	    RP1210_Set_Message_Filtering_For_CAN = 5,
	    RP1210_Set_Message_Filtering_For_J1708 = 7,
	    RP1210_Set_Message_Filtering_For_J1850 = 8,
	    RP1210_Set_Message_Filtering_For_ISO15765 = 9,
	    RP1210_Generic_Driver_Command  = 14,
	    RP1210_Set_J1708_Mode		= 15,
	    RP1210_Echo_Transmitted_Messages = 16,
	    RP1210_Set_All_Filters_States_to_Discard = 17,
	    RP1210_Set_Message_Receive  = 18,
	    RP1210_Protect_J1939_Address = 19,
	    RP1210_Set_Broadcast_For_J1708 = 20,
	    RP1210_Set_Broadcast_For_CAN = 21,
	    RP1210_Set_Broadcast_For_J1939 = 22,
	    RP1210_Set_Broadcast_For_J1850 = 23,
	    RP1210_Set_J1708_Filter_Type = 24,
	    RP1210_Set_J1939_Filter_Type = 25,
	    RP1210_Set_CAN_Filter_Type = 26,
	    RP1210_Set_J1939_Interpacket_Time = 27,
	    RP1210_SetMaxErrorMsgSize = 28,
	    RP1210_Disallow_Further_Connections = 29,
	    RP1210_Set_J1850_Filter_Type = 30,
        RP1210_release_J1939_Address = 31,
	    RP1210_Set_ISO15765_Filter_Type = 32,
	    RP1210_Set_Broadcast_For_ISO15765 = 33,
	    RP1210_Set_ISO15765_Flow_Control = 34,
	    RP1210_Clear_ISO15765_Flow_Control = 35,
	    RP1210_Set_ISO15765_Link_Type = 36,
        RP1210_Set_1939_Baud = 37,
        RP1210_Get_Protocol_Connection_Speed = 45,
	    /// <summary>
	    /// The value is passed to the driver unchanged, so it must match the command ID the driver
	    /// expects.
	    /// </summary>
	    RP1210_Set_BlockTimeout = 215,
	    RP1210_Set_J1708_Baud = 305
    }

    /// <summary>
    /// The dll is implemented according to the version supported.  The 
    /// enumeration allows for future implementations or error indications.
    /// </summary>
    public enum Implementations {
	    /// <summary>
	    /// Declaration order sets the values, starting with None at 0, so a new version must be
	    /// added last.
	    /// </summary>
	    None,
	    RP1210A,
	    RP1210B,
	    RP1210C,
	    RP1210D
    }

    /// <summary>
    /// This enumeration lists the IOCtlIDs, supplied to the IOCtl 
    /// command.  The number ranges are specified as follows.
    /// Device specific IOCtl IDs 0x0000L to 0xFFFFL
    /// Universal IOCtl IDs       0x00010000L to 0xFFFFFFFF
    /// </summary>
    public enum IoctlIDs : int {
	    // Device specific IOCtl IDs ** see devices below
        // Universal IOCtl IDs       
        GET_CONFIG		= 0x01,
        /// <summary>
        /// Universal IDs start at 0x00010000, so everything below that is left for device-specific
        /// IDs.
        /// </summary>
        GET_BUS_STATS	= 0x00010000,
	    CLEAR_BUS_STATS = 0x00010001,
        GET_DEVICE_STATUS = 0x00010003
    }
 
    /// <summary>
    /// This enumeration lists the Bus Stats parameters used with the GET_BUS_STAT IOCtl command shown above. 
    /// </summary>
    public enum BusStatsParams :  int { 
        CAN_TEC = 0x01,
        CAN_REC = 0x02,
        CAN_RX_BUF_OVF = 0x03,
        CAN_TX_TIMEOUT = 0x04,
        CAN_BUS_VOLTS_PLUS = 0x05,
        CAN_BUS_VOLTS_MINUS = 0x06,
        CAN_TOT_ERROR = 0x07,
        CAN_STUFF_ERROR = 0x08,
        CAN_FORM_ERROR = 0x09,
        CAN_BIT_1_ERROR = 0x0a,
        CAN_BIT_0_ERROR = 0x0b,
        CAN_CRC_ERROR = 0x0c,
        CAN_TX_OK = 0x0d,
        CAN_RX_OK = 0x0e,
        CAN_WARN_COUNT = 0x0f,
        CAN_BUSOFF_COUNT = 0x10,
        CAN_BUSOFF_STATE =  0x11,
        CAN_WAKE_STATE   =  0x12,
        CAN_ACK_ERROR   =   0x13,
        /// <summary>
        /// Bus load parameters start at 0x50 and chip status at 0x60, which keeps them apart from
        /// the per-frame CAN counters in 0x01 to 0x13.
        /// </summary>
        BUS_LOAD = 0x50,
        RX_BUS_LOAD = 0x51,
        TX_BUS_LOAD = 0x52,
        CLIENT_TX_BUS_LOAD = 0x53,
        CHIP_STATE         = 0x60,
        WARN_STATE         = 0x61
    }

    /// <summary>
    /// The GET_BUS_STAT returns the bus stat statistics of the bus.  The enumeration 
    /// allows the caller to reference the string[] that indicates the columns.
    /// </summary>
    public enum BusStatColumns  :  int { 
        /// <summary>
        /// These are column indexes into one returned statistics row, for example row[MAX_COL] is
        /// element 3.
        /// </summary>
        NAME_COL    =   0,
        CURRENT_COL =   1,
        MIN_COL     =   2,
        MAX_COL     =   3,
        AVG_COL     =   4
    }

    /// <summary>
    /// Named constants are used instead of numbers in the RP1210.INI file
    /// to represent several values:
    /// </summary>
    public enum DeviceParams :  int {      
        LED_STATE = 0x01,
        COPROCESSOR_TYPE = 0x02
    }

    /// <summary>
    /// There are several devices that have a coprocessor build of which this enumeration
    /// provides the specific ones.  This could be use to setup timing parameters, filter addressing
    /// defaults, and device support.
    /// </summary> 
    public enum CoProcessorType {
        KINETIS = 0x01,
        TI = 0x02
    }

    /// <summary>
    /// These value are used by several commands to set or control the mode in which the call works.
    /// </summary>
    public enum RP1210Constants : int {
        // common values used for windows mode and non-blocking
        NullWindow = 0,
        /// <summary>
        /// Many names in this enum share a value, for example NonBlocking, Raw, EchoOff and
        /// BAUD_9600 are all 0. Converting a number back to a name is therefore ambiguous.
        /// </summary>
        NonBlocking = 0,
        Blocking = 1, 
        // RP1210_Read_Raw_Message constants
        Raw = 0,
        Converted = 1, 
        // RP1210_Read_Message constants
        BlockUntilDone = 0,
        ReturnBeforeCompletion = 2,
        /// <summary>
        /// Maximum buffer sizes in bytes, used when receive buffers are allocated for each
        /// protocol.
        /// </summary>
        Max_J1708_Message_Length = 508,
        Max_J1939_Message_Length = 1796,
        Max_ISO15765_Message_Length = 4108,
        /// <summary>
        /// This is the buffer length for one error message text.
        /// </summary>
        MaxGetErrorMessageLength = 81,
        
        // RP1210_Echo_TransmittedMessages constants
        EchoOn  = 1,
        EchoOff = 0, 
        // RP1210_Set_Message_Receive constants
        ReceiveOn     = 1,
        ReceiveOff    = 0, 
        // RP1210_Set_Message_Filter constants
        FilterPGN         = 0x01,
        FilterPriority    = 0x02,
        FilterSource      = 0x04,
        FilterDestination = 0x08,
        /// <summary>
        /// FilterInclusive and FilterExclusive share values with other groups, so only compare them
        /// inside the same command.
        /// </summary>
        FilterInclusive   = 0,
        FilterExclusive   = 1,
        // RP1210_Protect_J1939_Address constants
        Silent_J1939_Claim        = 0,
        Pass_J1939_Claim_Messages = 1,
        // RP1210_J1939_BAM_List modification constants
        AddList     = 1,
        ViewList    = 2,
        DestroyList = 3,
        RemoveEntry = 4,
        ListLength  = 5,
        // RP1210_Set_1939_Baud command constants
        ChangeBaudNow       = 0,
        MsgFirstChangeBaud    = 1,
        // RP1210_Set_*_Baud command constants
        BAUD_9600  = 0,
        BAUD_19200 = 1,
        BAUD_38400 = 2,
        BAUD_57600 = 3,
        BAUD_125K  = 4,
        BAUD_250K  = 5,
        BAUD_500K  = 6,
        BAUD_1000K = 7,
        // RP1210_Set_CAN_Filter_Type command constants
        StandardCAN             = 0,
        ExtendedCAN             = 1,
        Standard_CAN_ISO15765_Extended  = 2,
        Extended_CAN_ISO15765_Extended  = 3,
        Standard_Mixed_CAN_ISO15765     = 4,
        // RP1210_Read_Message return detail constants
        ISO15765_ActualMessage = 0,
        ISO15765_Confirm       = 1,
        ISO15765_FF_Indication = 2,
        // RP1210_Set_ISO15765_Link_Type command constants
        LinkType_Generic_Can            = 0,
        LinkType_GJ1939_ISO15765_2_Annex_A = 1,
        LinkType_GJ1939_ISO15765_3      = 2
    }

    /// <summary>
	/// This is a standard value for usage as the J1939 Diagnostic SA. This value is assumed
    /// by a wide number of modules specifically as the value to use when accessing modules.  
    /// The DM13 documents specific control over disabling broadcasted and required messages 
    /// as sample through the DM14 and DM15 messages also defined by J1939-73.  This enumeration
	/// is offered to the caller as a value for the SA to use during a RP1210_Protect_J1939_Address 
	/// command.
    /// </summary>
    public enum J1939DiagSAs {
        /// <summary>
        /// SA_NONE is 0, the same as the default value of an enum field.
        /// </summary>
        SA_NONE = 0x00,           /** None */
        /// <summary>
        /// This is the source address handed to RP1210_Protect_J1939_Address.
        /// </summary>
        J1939_DIAG_SA = 0xF9,     /** J1939 Diagnostic SA. */
	    J1939_ALT_DIAG_SA = 0xFA  /** Alternate J1939 Diagnostic SA. */
    }
}
