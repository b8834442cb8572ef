using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace Dorvodor.Rp1210Api
{
    /// <summary>
    /// A class containing a collection of Vendors as defined in the RP1210x.ini file.
    /// </summary>
    [Serializable]
    public class RP1210API
    {
        private const string RP121032_INI_FILE = "rp121032.ini";
        private const string RP121064_INI_FILE = "rp121064.ini";
        private const int INI_BUFFER_SIZE = 1024;

        private RP1210ErrorCodes m_eLastError;

        // Import kernel32.dll API to read from INI file
        [DllImport("KERNEL32", CharSet = CharSet.None, ExactSpelling = false)]
        private static extern uint GetPrivateProfileString(string strSection, string strKey, string strDefaultVal, StringBuilder strValue, uint uiBuffSize, string strFileName);

        private VendorAPI[] m_VendorList;

        /// <summary>
        /// List of the vendors defined in the RP1210x.ini file.
        /// </summary>
        public VendorAPI[] Vendors
        {
            get { return m_VendorList; }
        }

        /// <summary>
        /// The last error thrown.
        /// </summary>
        public RP1210ErrorCodes LastError
        {
            get { return m_eLastError; }
        }
        /// <summary>
        /// Class constructor.
        /// </summary>
        public RP1210API()
        {
            // Start with an empty list so Vendors is never null, even when the constructor returns
            // early on an error.
            this.m_VendorList = new VendorAPI[0]; // empty array, not null

            // Create a string builder space to receive the string from the INI file
            StringBuilder sbTemp = new StringBuilder(INI_BUFFER_SIZE);

            // If GetPrivateProfileString returns zero, it means the fucntion
            // failed, which probably means the file could not be opened.
            if (GetPrivateProfileString("RP1210Support", "APIImplementations", "", sbTemp, (uint)sbTemp.Capacity, Rp1210IniFile) == 0)
            {
                this.m_eLastError = RP1210ErrorCodes.API_RP1210_INI_NOT_FOUND;
                return;
            }

            string strBuffer = sbTemp.ToString();
            // Vendor names are taken exactly as split, so spaces around commas stay in the names.
            // A trailing comma adds an empty entry.
            string[] strBuffers = strBuffer.Split(',');

            // Split always returns at least one element, so this branch never runs.
            if (strBuffers.Length <= 0)
            {
                this.m_eLastError = RP1210ErrorCodes.API_NO_VENDORS_FOUND;
                return;
            }

            ArrayList temp = new ArrayList();

            foreach (string vendor in strBuffers)
            {
                temp.Add(new VendorAPI(vendor));
            }

            this.m_VendorList = new VendorAPI[temp.Count];
            Array.Copy(temp.ToArray(), m_VendorList, temp.Count);
        }

        /// <summary>
        /// Remove a vendor from the Vendor list.
        /// </summary>
        /// <param name="obj">The Vendor object to remove.</param>
        public void RemoveVendor(Object obj)
        {
            // Working on a copy means the public array is only swapped for a new one, never
            // changed in place.
            ArrayList temp = new ArrayList(m_VendorList);

            try
            {
                // Removes only the first entry equal to obj. If obj is absent, the list is left
                // unchanged.
                temp.Remove(obj);
            }
            catch
            {
            }

            this.m_VendorList = new VendorAPI[temp.Count];
            Array.Copy(temp.ToArray(), this.m_VendorList, temp.Count);
        }

        /// <summary>
        /// Remove a vendor from the Vendor list.
        /// </summary>
        /// <param name="index">The index of the Vendor object to remove.</param>
        public void RemoveVendor(int index)
        {
            // An out-of-range index is silently ignored rather than throwing.
            if (index < 0 || index >= m_VendorList.Length)
                return;

            ArrayList temp = new ArrayList(m_VendorList);
            temp.RemoveAt(index);

            this.m_VendorList = new VendorAPI[temp.Count];
            Array.Copy(temp.ToArray(), this.m_VendorList, temp.Count);
        }

        /// <summary>
        /// The RP1210 INI file to us - 32-bit or 64-bit
        /// </summary>
        public string Rp1210IniFile
        {
            get
            {
                // The choice follows the bitness of this process, not of the OS. A 32-bit build on
                // 64-bit Windows reads rp121032.ini.
                if (IntPtr.Size == 8)
                {
                    return RP121064_INI_FILE;
                }
                else
                {
                    return RP121032_INI_FILE;
                }
            }
        }
    }

    public class Win32_Interop
    {

        /// <summary>
        /// Call GetLastError() and marshal it to an int
        /// </summary>
        /// <returns>The result of the Win32 GetLastError() function, as an int</returns>
        public static int GetLastError()
        {
            return Marshal.GetLastWin32Error();
        }


        /// <summary>
        /// SetLastError=true lets GetLastError above report why a load or lookup failed.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr LoadLibraryW(
            [MarshalAs(UnmanagedType.LPWStr)] String lpFileName);

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr GetProcAddress( IntPtr hModule,
                                                    [MarshalAs(UnmanagedType.LPStr)] String lpProcName);

        [DllImport("kernel32.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
        public static extern uint GetPrivateProfileStringW(
            [MarshalAs(UnmanagedType.LPWStr)] string lpAppName,
            [MarshalAs(UnmanagedType.LPWStr)] string lpKeyName,
            [MarshalAs(UnmanagedType.LPWStr)] string lpDefault,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder lpReturnedString,
            uint nSize,
            [MarshalAs(UnmanagedType.LPWStr)] string lpFileName);

        [DllImport("kernel32.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
        public static extern uint GetTickCount();

        [DllImport("kernel32.dll", ExactSpelling=true, CharSet=CharSet.Unicode, SetLastError=true)]
        public static extern void SetLastError(uint dwErrCode);

    }

    /// <summary>
    /// A handle of 0 or -1 counts as invalid, matching a failed LoadLibraryW. The library is freed
    /// when the handle is disposed or finalised.
    /// </summary>
    public class ExplicitlyLoadedDLL : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ExplicitlyLoadedDLL(String filename)
            : base(true)
        {
            // The Win32Exception created below picks up the error code LoadLibraryW left behind,
            // so nothing may run between these calls.
            SetHandle(Win32_Interop.LoadLibraryW(filename));
            if (IsInvalid)
            {
                throw new System.ComponentModel.Win32Exception();
            }
        }
        override protected Boolean ReleaseHandle()
        {
            // FreeLibrary returns nonzero on success. Returning false signals a failed release to
            // the SafeHandle machinery.
            return (Win32_Interop.FreeLibrary(handle) != 0);
        }
        public IntPtr GetProcAddress(String name)
        {
            if (IsInvalid)
            {
                throw new InvalidOperationException();
            }
            if (IsClosed)
            {
                throw new ObjectDisposedException("instance of ExplicitlyLoadedDLL");
            }
            // Returns IntPtr.Zero if the name is not exported; callers must check for it before
            // calling.
            return Win32_Interop.GetProcAddress(handle, name);
        }
    }
}
