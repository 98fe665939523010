namespace Symbol.Generic
{
	/// <summary>
	/// Generic Symbol's Device
	/// A device will be wrapped with Symbol's class 
	/// which implements the common properties or methods.
	/// </summary>
	public class Device
	{
		private string m_sDeviceName = "";
		private string m_sFriendlyName = "";
		

		#region General Members

		/// <summary>
		/// Default constructor:
		/// The default id assign to the default device.
		/// </summary>.
		public Device()
		{
			// The parameterless path skips the empty-name check that the explicit constructor
			// applies.
			InitDevice("", "");
		}

		/// <summary>
		/// Explicit constructor:
		/// the implementation constructs device with id and friendly name.
		/// An exception can be thrown if id is empty.
		/// </summary> 
		/// <param name = "DeviceName">Electronic Name of the Device</param>
		/// <param name = "FriendlyName">Informal human readable name of the device</param>
		public Device(string DeviceName, string FriendlyName)
		{
			// verify DeviceName contents
			if (DeviceName == "")
				// empty
				throw new Symbol.Exceptions.InvalidUsageException("DeviceName is empty.");
			if (DeviceName == null)
				// null
				throw new Symbol.Exceptions.InvalidUsageException("DeviceName is null.");

			InitDevice(DeviceName, FriendlyName);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Name : Get the DeviceName
		/// Set the test specific device name.
		/// </summary>
		/// <value>
		/// A Read/Write on the name of the device.
		/// </value>
		public string DeviceName
		{
			get	{ return m_sDeviceName; }
			set	{ m_sDeviceName = value; }
		}

		/// <summary>
		/// Name : Get the FriendlyName
		/// Set the test specific human readable name.
		/// </summary>
		/// <value>
		/// A Read/Write on the human readable name of the device.
		/// </value>
		public string FriendlyName
		{
			get {return m_sFriendlyName;}
			set {m_sFriendlyName = value;}
		}
		#endregion

		#region Methods
		public override string ToString()
		{
			return DeviceName;
		}

		/// <summary>
		/// Same value as ToString(), which is the device name.
		/// </summary>
		public string Text
		{
			get {return ToString();}
		}
		
		/// <summary>
		/// Device name used for the simulated reader that EnumerateDevices adds.
		/// </summary>
		public static string SIMULATE
		{
			get { return "Simulate"; }
		}
		#endregion

		/// <summary>
		/// InitDevice: Device constructor can be initialize
		/// with passing value to Device Name and Friendlyname
		/// </summary> 
		/// <param name = "sDeviceName">Device name.</param>
		/// <param name = "sFriendlyName">friendly name of the device.</param>
		private void InitDevice(string sDeviceName, string sFriendlyName)
		{
			m_sDeviceName = sDeviceName;				// No check valid sDeviceName, EnumerateDevices() doing this
			m_sFriendlyName = sFriendlyName;
		}
	}
}
