/*
 * Wraps CoreDLL calls for events, window messages, the platform string, the registry, the cursor,
 * last-error codes and waits. The registry helpers allocate a zero-filled buffer through
 * SymbolMarshal, make the call, free the buffer on each return path, and return 0 or the native
 * status. GetSimulationFlag builds on these helpers to turn a registry "Simulation" string into a
 * SimulationFlagType. W32Event owns a native event handle that the wait helpers block on.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Symbol.Marshaller;

namespace Symbol
{
	public class Win32
	{
		/// <summary>
		/// Holds the last value set through WaitCursor, so setting the same value again makes no
		/// native call.
		/// </summary>
		static bool m_bWaitCursor = false;		// default we can omit it, but in case we want non-default

		/// <summary>
		/// Mixes wait results (0, 128, 258), the -1 timeout that waits with no limit, and the
		/// EventModify codes 3 and 2 used by W32Event.
		/// </summary>
		public enum EventEnums
		{
			WAIT_OBJECT_0 =	0,
			WAIT_TIMEOUT = 258,
			WAIT_ABANDONED_0 =128,
			INFINITE = -1,
			EVENT_SET= 3,
			EVENT_RESET = 2
		}

		/// <summary>
		/// The handle lives until Dispose. The wait helpers read it through Handle.
		/// </summary>
		public class W32Event : System.IDisposable
		{
			private IntPtr  m_iphEvent = SymbolMarshal.NULL;

			public W32Event(bool bManualReset, bool InitialState)
			{
				InitializeEvent(bManualReset, InitialState, null);
			}
			public W32Event(bool bManualReset, bool InitialState, string sName)
			{
				InitializeEvent(bManualReset, InitialState, sName);
			}

			/// <summary>
			/// EventModify with code 3 sets the event. A non-zero native result becomes true.
			/// ResetEvent does the same with code 2.
			/// </summary>
			public bool SetEvent()
			{
				return Convert.ToBoolean(EventModify(m_iphEvent, (int) EventEnums.EVENT_SET));
			}
			public bool ResetEvent()
			{
				return Convert.ToBoolean(EventModify(m_iphEvent, (int) EventEnums.EVENT_RESET));
			}
			#region IDisposable Members

			/// <summary>
			/// The handle is closed only when non-zero and then reset to NULL, so a second Dispose
			/// does nothing.
			/// </summary>
			public void Dispose()
			{
				if ((int) m_iphEvent != 0)
					CloseHandle(m_iphEvent);
				m_iphEvent = SymbolMarshal.NULL;
			}

			#endregion

			public IntPtr Handle
			{
				get {return m_iphEvent;}
			}

			/// <summary>
			/// A null name creates an unnamed event. If CreateEvent fails, the handle stays zero
			/// and Dispose skips it.
			/// </summary>
			private void InitializeEvent(bool bManualReset, bool InitialState, string sName)
			{
				m_iphEvent = CreateEvent(0, Convert.ToUInt32(bManualReset), 
					Convert.ToUInt32(InitialState), sName);
			}
		}

		[DllImport("COREDLL.dll")]
		public static extern int PostMessage(IntPtr hWnd, int nMsg, IntPtr ipWParam, IntPtr ipLParam);
		[DllImport("COREDLL.dll")]
		public static extern int SendMessage(IntPtr hWnd, int nMsg, IntPtr ipWParam, IntPtr ipLParam);

		private enum SPI
		{
			GETPLATFORMTYPE =	257,	// Machine Type
			GETOEMINFO	=		258		// Machine Name
		}

		[DllImport("COREDLL.DLL")]
		private static extern int SystemParametersInfo(SPI action, int param, IntPtr pBuf, int winIni);
		/// <summary>
		/// Asks for the platform string in a 1024-byte zeroed buffer and passes 512, the buffer
		/// size in two-byte chars. If the call writes nothing, the zero fill makes the result an
		/// empty string.
		/// </summary>
		public static string PlatformType
		{
			get
			{
				int nSize = 1024;
				IntPtr pPtr = SymbolMarshal.AllocHGlobal(nSize); // half needed
				SystemParametersInfo(SPI.GETPLATFORMTYPE, nSize / 2, pPtr, 0);
				string sPlatformType = System.Runtime.InteropServices.Marshal.PtrToStringUni(pPtr);
				SymbolMarshal.FreeHGlobal(pPtr);
				return sPlatformType;
			}
		}


		/// <summary>
		/// Only the first value is given. The rest follow as 0x80000001, 0x80000002 and 0x80000003,
		/// and GetSimulationFlag uses the third.
		/// </summary>
		public enum RegKeyHandles
		{
			HKEY_CLASSES_ROOT=unchecked((int)0x80000000),
			HKEY_CURRENT_USER,
			HKEY_LOCAL_MACHINE,
			HKEY_USERS
		}

		public enum RegTypes
		{
			REG_NONE = 0,	/* no type */
			REG_SZ,		/* string type (ASCII) */
			REG_EXPAND_SZ, /* string, includes %ENVVAR% (expanded by caller) (ASCII) */
			REG_BINARY,		/* binary format, callerspecific */
	/* the following types are supported in the Win32 API, but CE treats all numbers as little-endian,
	   so these types are equivalent to REG_DWORD, but are available for Win32 compatibility.
		*/
			REG_DWORD,		/* DWORD (32-bit) number, same as REG_DWORD_LITTLE_ENDIAN*/
			/// <summary>
			/// REG_DWORD is already 4 implicitly, so this repeats 4. Numbering then continues from
			/// 5 through REG_RESOURCE_LIST at 8.
			/// </summary>
			REG_DWORD_LITTLE_ENDIAN = 4,  /* DWORD (32-bit) number (same as REG_DWORD) */
			REG_DWORD_BIG_ENDIAN,		/* DWORD (32-bit) number */
	/* end of compatibility types block */
			REG_LINK,		/* Symbolic Link (unicode) */
			REG_MULTI_SZ,	/* multiple strings, delimited by \0, terminated by \0\0 (ASCII) */
			REG_RESOURCE_LIST	/* Resource list */
		}

		public enum RegDispositionType
		{
			REG_CREATED_NEW_KEY	 =	0x00000001,
			REG_OPENED_EXISTING_KEY	=	0x00000002
		}

		
		[DllImport("CoreDLL.dll")]
		private static extern int RegCreateKeyEx(      IntPtr hKey, string lpSubKey, int uReserved, string lpClass, int dwOptions, int samDesired, string lpSecurityAttributes, out IntPtr phkResult, ref int lpdwDisposition);

		[DllImport("CoreDLL.dll")]
		private static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey, int nlOptions, int samDesired, out IntPtr phkResult);

		[DllImport("CoreDLL.dll")]
		private static extern int RegSetValueEx(IntPtr hKey, string lpValueName, int uReserved, int uType, IntPtr lpData, int nDataSize);

		[DllImport("CoreDLL.dll")]
		private static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int uReserved, out int lpType, IntPtr lpData, ref int lpcbData);

		[DllImport("CoreDLL.dll")]
		private static extern int RegCloseKey(IntPtr hKey);

		[DllImport("CoreDLL.dll")]
		private static extern int RegEnumKeyEx(IntPtr hKey, uint dwIndex, IntPtr lpName, ref uint lpcbName, uint uReserved, IntPtr lpClass, IntPtr lpcbClass, IntPtr lpftLastWriteTime);



		/// <summary>
		/// The fourth argument is passed to RegOpenKeyEx as the access mask, whatever its name.
		/// </summary>
		public static int W32RegOpenKey(IntPtr iphKey, string sSubKey, int nOptions, int nReserved, out IntPtr ipNewHKey)
		{
             return RegOpenKeyEx(iphKey, sSubKey, nOptions, nReserved, out ipNewHKey);
		}

		public static int W32RegCreateKey(IntPtr hKey, string sSubKey, int nReserved, string sClass, int nOptions, int nsamDesired, string sSecurityAttributes, out IntPtr ipNewHKey, ref int nDisposition)
		{
			return RegCreateKeyEx(hKey, sSubKey, nReserved, sClass, nOptions, nsamDesired, sSecurityAttributes, out ipNewHKey, ref nDisposition);
		}

		
		/// <summary>
		/// Offset 0 is already aligned, so the value fills the 4-byte buffer exactly.
		/// </summary>
		public static int W32RegSetDWORD(IntPtr hKey, string sValueName, int nValue)
		{
			uint dwSize = SymbolMarshal.DwordSize;
			IntPtr ipq = SymbolMarshal.AllocHGlobal((int)dwSize);
			SymbolMarshal.MarshalDwordTo(ipq, 0, (uint)nValue);

			int nStatus = RegSetValueEx(hKey, sValueName, 0, (int)RegTypes.REG_DWORD,
				ipq, (int)dwSize);
			if (nStatus != 0)
			{
				SymbolMarshal.FreeHGlobal(ipq);
				return(nStatus);
			}
			SymbolMarshal.FreeHGlobal(ipq);
			return 0;
		}


		/// <summary>
		/// Writes MaxPath (260) bytes, or the whole string and its terminator when that is longer.
		/// </summary>
		public static int W32RegSetString(IntPtr hKey, string sValueName, string sValue)
		{
			// For "Auto", (4+1)*2 = 10 is less than 260, so 260 bytes are sent. MarshalStringTo
			// gets a size equal to the length, so its terminator test (8 <= 6) fails. The zero
			// fill of the buffer supplies the terminator.
			uint dwSize = (uint)Math.Max(SymbolMarshal.MaxPath, (sValue.Length + 1) * 2);
			IntPtr ipq = SymbolMarshal.AllocHGlobal((int)dwSize);
			SymbolMarshal.MarshalStringTo(ipq, 0, sValue, sValue.Length);	// default length
			int nStatus = RegSetValueEx(hKey, sValueName, 0, (int)RegTypes.REG_SZ,
				ipq, (int)dwSize);
			if (nStatus != 0)
			{
				SymbolMarshal.FreeHGlobal(ipq);
				return(nStatus);
			}
			SymbolMarshal.FreeHGlobal(ipq);
			return 0;
		}

		/// <summary>
		/// The buffer holds 260 bytes. RegQueryValueEx replaces nDataSize with the byte count it
		/// wrote. On a non-zero status, sData keeps its value.
		/// </summary>
		public static int W32RegQueryString(IntPtr iphKey, string sValueName, ref string sData)
		{
			// Retrieve string value
			int lpType;
			int nDataSize = SymbolMarshal.MaxPath;
			IntPtr ipq = SymbolMarshal.AllocHGlobal(SymbolMarshal.MaxPath);
			int nStatus = RegQueryValueEx(iphKey, sValueName, 
				0, out lpType,
				ipq, ref nDataSize);
			if (nStatus != 0)
			{
				SymbolMarshal.FreeHGlobal(ipq);
				return(nStatus);
			}
			// Reads Unicode up to the first zero char. nDataSize only moves the ignored returned
			// offset.
			SymbolMarshal.UnmarshalStringFrom(ipq, 0, ref sData, nDataSize);
			SymbolMarshal.FreeHGlobal(ipq);
			return 0;
		}

		/// <summary>
		/// nValue is 0 whenever a non-zero status is returned.
		/// </summary>
		public static int W32RegQueryDword(IntPtr hKey, string sValueName, out int nValue)
		{
			// Retrieve dword value
			int lpType;
			int nDataSize = SymbolMarshal.DwordSize;
			uint dwValue = 0;
			nValue = 0;
			IntPtr ipq = SymbolMarshal.AllocHGlobal(nDataSize);
			int nStatus = RegQueryValueEx(hKey, sValueName, 
				0, out lpType,
				ipq, ref nDataSize);
			if (nStatus != 0)
			{
				SymbolMarshal.FreeHGlobal(ipq);
				return(nStatus);
			}
			SymbolMarshal.UnmarshalDwordFrom(ipq, 0, ref dwValue);
			SymbolMarshal.FreeHGlobal(ipq);
			nValue = (int)dwValue;
			return 0;
		}

		/// <summary>
		/// nDataSize is passed straight to the registry and is not tied to the buffer, which holds
		/// at least 260 bytes.
		/// </summary>
		public static int W32RegSetKey(IntPtr iphKey, string sValueName, int nReserved, int nType,	string sData, int nDataSize)
		{
			// Same buffer sizing and zero-fill termination as W32RegSetString. The buffer is freed
			// on every path before the status is returned.
			IntPtr ipq = SymbolMarshal.AllocHGlobal(Math.Max(SymbolMarshal.MaxPath, (sData.Length + 1) * 2));
			SymbolMarshal.MarshalStringTo(ipq, 0, sData, sData.Length);	// default length
			int nStatus = RegSetValueEx(iphKey, sValueName, nReserved, nType,
				ipq, nDataSize);
			SymbolMarshal.FreeHGlobal(ipq);
			return nStatus;
		}

		/// <summary>
		/// maxsize goes in as 260 characters, with a buffer of 520 bytes. A non-zero status, which
		/// the registry also returns once nIndex passes the last subkey, leaves sSubKey null.
		/// </summary>
		public static int W32EnumerateKey(IntPtr hKey, int nIndex, out string sSubKey)
		{
			int retVal;
			uint maxsize = SymbolMarshal.MaxPath;
			sSubKey = null;
			IntPtr ipSubKey = SymbolMarshal.AllocHGlobal((int)maxsize * 2);

			retVal = RegEnumKeyEx(hKey, (uint)nIndex, ipSubKey, ref maxsize, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
			if (retVal != 0)
			{
				SymbolMarshal.FreeHGlobal(ipSubKey);
				return retVal;
			}

			SymbolMarshal.UnmarshalStringFrom(ipSubKey, 0, ref sSubKey, (int)maxsize);	
			SymbolMarshal.FreeHGlobal(ipSubKey);
			return 0;
		}

		public static int W32RegCloseKey(IntPtr iphKey)
		{
			return RegCloseKey(iphKey);
		}

		public enum SimulationFlagType
		{
			Always, Never, Auto, error
		}
		/// <summary>
		/// Opens HKEY_LOCAL_MACHINE plus KeyName and reads its "Simulation" string. Failing to open
		/// or read the key, or any text without a known prefix, gives error. Once the key is open,
		/// it is closed before every return.
		/// </summary>
		public static SimulationFlagType GetSimulationFlag(string KeyName)
		{
			IntPtr iphKey = SymbolMarshal.NULL;
			int n = W32RegOpenKey(new IntPtr((int)Win32.RegKeyHandles.HKEY_LOCAL_MACHINE), 
				KeyName, 
				0, 0, 
				out iphKey);
			if (n != 0)
				return SimulationFlagType.error;
			string sSubKeyName = "Simulation";
			string sData = null;
			n = W32RegQueryString(iphKey, sSubKeyName, ref sData);
			if (n != 0)
			{
				W32RegCloseKey(iphKey);
				return SimulationFlagType.error;
			}
			// The prefix tests are case-sensitive, so "Automatic" counts as Auto while "auto"
			// gives error.
			if (sData.StartsWith("Always"))
			{
				W32RegCloseKey(iphKey);
				return SimulationFlagType.Always;
			}
			if (sData.StartsWith("Never"))
			{
				W32RegCloseKey(iphKey);
				return SimulationFlagType.Never;
			}
			if (sData.StartsWith("Auto"))
			{
				W32RegCloseKey(iphKey);
				return SimulationFlagType.Auto;
			}
			W32RegCloseKey(iphKey);
			return SimulationFlagType.error;

		}

		[DllImport("COREDLL.dll")]
		private static extern int WaitForSingleObject(IntPtr hEvent, int nTimeout);
		[DllImport("COREDLL.dll")]
		private static extern int WaitForMultipleObjects(int nCount, IntPtr hEvents, int nWaitAll, int nTimeout);
		[DllImport("COREDLL.dll")]
		private static extern IntPtr CreateEvent(uint u, uint bManualReset, uint bInitialState, string sName);
		[DllImport("COREDLL.dll")]
		private static extern uint EventModify(IntPtr hEvent,int nEventSet);
		[DllImport("COREDLL.dll")]
		private static extern uint CloseHandle(IntPtr hEvent);

		/// <summary>
		/// Formats the code as uppercase hex, so 87 becomes "57".
		/// </summary>
		public static string W32GetLastError()
		{
			return GetLastError().ToString("X");
		}
		public static int W32GetLastErrorCode()
		{
			return (int) GetLastError();
		}
		/// <summary>
		/// Setting true loads a system cursor by numeric id with no module handle. Setting false
		/// passes a zero handle to SetCursor, which removes the cursor.
		/// </summary>
		public static bool WaitCursor
		{
			get {return m_bWaitCursor;}
			set 
			{
				if (m_bWaitCursor != value)
				{
					if (value)
						SetCursor(LoadCursor(IntPtr.Zero, new IntPtr(32514)));
					else
						SetCursor(IntPtr.Zero);
					m_bWaitCursor = value;
				}
			}
		}

		[DllImport("COREDLL.dll")]
		private static extern IntPtr SetCursor(IntPtr hCursor);
		[DllImport("COREDLL.dll")]
		private static extern IntPtr LoadCursor(IntPtr hInstance, IntPtr idCursor);

		[DllImport("COREDLL.dll")]
		private static extern uint GetLastError();

		public static int W32WaitForSingleObject(W32Event clsEvent, int nTimeout)
		{
			return WaitForSingleObject(clsEvent.Handle, nTimeout);
		}

		/// <summary>
		/// The 4096-byte buffer holds 1024 four-byte handles, each written at offset i*4. The
		/// buffer is freed only after the wait returns. The result is the raw wait code, such as
		/// WAIT_OBJECT_0 plus the index of the signalled event, or WAIT_TIMEOUT (258).
		/// </summary>
		public static int W32WaitForMultipleObjects(W32Event[] clsEvents, bool bWaitAll, int nTimeout)
		{	
			// alloc space for handles
			IntPtr pBuffer = SymbolMarshal.AllocHGlobal(4096);
			
			// marshal
			for (int i = 0; i < clsEvents.Length; i++)
			{
				System.Runtime.InteropServices.Marshal.WriteInt32(pBuffer, i*4, clsEvents[i].Handle.ToInt32());
			}
			
			// wait
			int nRetVal = WaitForMultipleObjects(clsEvents.Length, pBuffer, Convert.ToInt32(bWaitAll), nTimeout);
			
			// cleanup
			SymbolMarshal.FreeHGlobal(pBuffer);
			return nRetVal;
		}

	}
}
