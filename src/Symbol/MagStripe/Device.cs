using System;
using System.Collections;

using Symbol.Generic;
using Symbol.Marshaller;
using Symbol.Exceptions;


namespace Symbol.MagStripe
{
	/// <summary>
	///	Device
	/// </summary>
	public class Device : Symbol.Generic.Device
	{
		/// <summary>
		/// Cache filled by EnumerateDevices on first access and never refreshed afterwards.
		/// </summary>
		static Device[] m_aAvailableDevices;

		private string m_sPortName = "";
		private bool m_bIsOpen = false;
		private static bool m_bIsEnumerated = false;

		/// <summary>
		/// Default constructor:
		/// The default id assign to the default device.
		/// </summary>.
		public Device() : base("MSR3000","Default Reader")
		{
			InitDevice("COM1");
		}

		/// <summary>
		/// explicit constructor:
		/// the implementation constructs device with id
		/// An exception can be thrown if id is empty.
		/// </summary>
		/// <param name = "DeviceName">SPECIFIES the name of the device</param> 
		public Device(string DeviceName) : base(DeviceName, "Explicit Reader")
		{
			InitDevice("COM1");
		}

		/// <summary>
		/// explicit constructor:
		/// the implementation constructs device with id and
		/// friiendly name.
		/// An exception can be thrown if id is empty.
		/// </summary> 
		/// <param name = "DeviceName">SPECIFIES the name of the device</param> 
		public Device(string DeviceName, string FriendlyName) : base(DeviceName, FriendlyName)
		{
			InitDevice("COM1");
		}

		/// <summary>
		/// explicit constructor:
		/// the implementation constructs device with id and
		/// friendly name, and attached port name.
		/// An exception can be thrown if id is empty or port id empty.
		/// </summary> 
		/// <param name = "DeviceName">SPECIFIES the name of the device</param> 
		/// <param name = "PortName">SPECIFIES the name of the serial port that the device is connected to</param> 
		public Device(string DeviceName, string FriendlyName, string PortName) : base(DeviceName, FriendlyName)
		{
			InitDevice(PortName);
		}



		#region Properties
		/// <summary>
		/// Title : Get the Title
		/// Set the test specific Title.
		/// </summary>
		/// <value>
		/// A Read/Write on the test specific attributes.
		/// </value>
		public static string Title		{ get { return "MagStripe"; } }

		/// <summary>
		/// AvailableDevices : Get the AvailableDevices
		/// Set the test specific AvailableDevices.
		/// </summary>
		/// <value>
		/// A Read/Write on the test specific attributes.
		/// </value>
		public static Device[] AvailableDevices
		{
			// Enumeration runs only once; later readers get the same array.
			get
			{
				// check if this wither device is already enumerated
				if (!m_bIsEnumerated)
				{
					// first time, so enumerate all available devices
					EnumerateDevices();
				}
				return m_aAvailableDevices;
			}
		}

		/// <summary>
		/// PortName : Get the attached port name 
		/// Set the specified port name attached to this device .
		/// </summary>
		public string PortName { get	{ return m_sPortName; } set	{ m_sPortName = value; } }

		/// <summary>
		/// IsOpen : Get the open/close status of this device 
		/// Set the specific open/close status of this device .
		/// </summary>
		public bool IsOpen { get { return m_bIsOpen; } set { m_bIsOpen = value; } }
		#endregion

		/// <summary>
		/// InitDevice: MagStripe device constructor can be initialize
		/// with passing value to attached serial port name.
		/// 
		/// An exception can be thrown if portname is null or empty.
		/// </summary>
		/// <param name="sPortName">SPECIFIES the name of the serial port that the device is connected to</param>
		private void InitDevice(string sPortName)
		{
			// verify DeviceName contents
			if (sPortName == "")
				// empty
				throw new Symbol.Exceptions.InvalidUsageException("PortName is empty.");
			if (sPortName == null)
				// null
				throw new Symbol.Exceptions.InvalidUsageException("PortName is null.");

			m_sPortName = sPortName;
		}

		/// <summary>
		/// EnumerateDevice: MagStrip Reader devie enumeration	using MSRINFO.
		/// It calls MSRINFO via MagStripeMarshal.FindFirst, FindNext, and FindClose.
		///
		/// </summary>
		private static void EnumerateDevices()
		{
			//
			// check MSR Device
			//
			MSR_FINDINFO stMSR_FINDINFO = new MSR_FINDINFO();
			IntPtr pFindHandle = IntPtr.Zero;
			bool bNext = true;
			ArrayList alDevices = new ArrayList();
			ArrayList alFriendlyNames = new ArrayList();
			ArrayList alPortNames = new ArrayList();
			string sTemp;

			
			// Any failure in the driver search is swallowed. Devices found before the failure are
			// kept, and simulation may then supply a reader.
			try
			{
				// 1. Check MSR device
				MagStripeMarshal.FindFirst(ref stMSR_FINDINFO, ref pFindHandle);
				do
				{
					// g_sDevices
					sTemp = stMSR_FINDINFO.szDeviceName;
					// Names are upper-cased and ".DLL" is stripped. Only the upper-case form is
					// removed, so this has to come after ToUpper.
					sTemp = sTemp.ToUpper();
					sTemp = sTemp.Replace(".DLL", "");
					alDevices.Add(sTemp);

					// g_sPorts
					sTemp = stMSR_FINDINFO.szPortName;
					// Removes the colon from port names, so "COM1:" becomes "COM1".
					sTemp = sTemp.Replace(":", "");
					alPortNames.Add(sTemp);

					// g_sFriendlyNames
					alFriendlyNames.Add(stMSR_FINDINFO.szFriendlyName);

					// clear find 
					stMSR_FINDINFO = new MSR_FINDINFO();
					bNext = MagStripeMarshal.FindNext(ref stMSR_FINDINFO, pFindHandle);

				} while(bNext);
				MagStripeMarshal.FindClose(pFindHandle);
			}
			catch{}

			//
 			// Check Simulation Settings, Simulation must be checked first
			// in the registery where it is demonstrated for the class
			//
			Symbol.Win32.SimulationFlagType enumSimulationFlagType = 
				Symbol.Win32.GetSimulationFlag("\\SOFTWARE\\Symbol\\MagStripe\\Settings");
			// A missing or unreadable setting is treated as Auto.
			if (enumSimulationFlagType == Symbol.Win32.SimulationFlagType.error)
			{
				// somewhere wrong, let MSRAPI handle that (get system default setting)
				enumSimulationFlagType = Symbol.Win32.SimulationFlagType.Auto;
			}
			// Always adds the simulated reader in every case. Auto adds it only when no real
			// reader was found. Never adds nothing.
			if ((enumSimulationFlagType == Symbol.Win32.SimulationFlagType.Always) ||
				((enumSimulationFlagType == Symbol.Win32.SimulationFlagType.Auto) && (alDevices.Count == 0)))
			{
				alDevices.Add(Generic.Device.SIMULATE);
				alFriendlyNames.Add("MagStripe Simulation");
				alPortNames.Add("COMx");
			}


			// create new device container
			m_aAvailableDevices = new Device[alDevices.Count];

			for (int i = 0; i < alDevices.Count; i++)
			{
				m_aAvailableDevices[i] = new Device((string)alDevices[i], (string)alFriendlyNames[i], (string)alPortNames[i]);
			}
			m_bIsEnumerated = true;
		}

	}
}
