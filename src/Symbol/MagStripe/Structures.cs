/*
 * Structures laid out for exchange with native code that hold version strings and device discovery
 * strings. Each string is marshalled as an inline buffer of 260 characters through ByValTStr, so a
 * longer string is cut short to fit the buffer together with its terminating null.
 */
using System.Runtime.InteropServices;



namespace Symbol.MagStripe
{
	internal struct MSR_VERSIONINFO
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		internal string szDLLVersion;
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		internal string szFWVersion;
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		internal string szAPIVersion;
	}

	internal struct MSR_FINDINFO
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		internal string szDeviceName;
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		internal string szPortName;
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		internal string szFriendlyName;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		internal string szRegistryBasePath;
	}
}
