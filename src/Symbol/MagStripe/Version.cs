using System;
using Symbol.Marshaller;

namespace Symbol.MagStripe
{
	public class Version
	{
		Reader m_clsReader;

		string m_sAPIVersion = "";

		string m_sDLLVersion = "";

		string m_sFWVersion = "";

		string m_sAsmVersion = "";

		public Version(Reader r)
		{
			m_clsReader = r;
			// When simulating, every string stays empty, so FWVersion never matches the PIN
			// firmware prefix.
			if(false == m_clsReader.Info.IsSimulating) 
			{
				MSR_VERSIONINFO version = new MSR_VERSIONINFO();
				m_clsReader.m_clsMarshal.GetVersion(ref version);

				m_sDLLVersion = version.szDLLVersion;
				m_sFWVersion = version.szFWVersion;
				m_sAPIVersion = version.szAPIVersion;

				m_sAsmVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

			}
		}

		public string APIVersion
		{
			get
			{
				return m_sAPIVersion;
			}
		}

		public string DLLVersion
		{
			get
			{
				return m_sDLLVersion;
			}
		}

		public string FWVersion
		{
			get
			{
				return m_sFWVersion;
			}
		}

		public string Assembly
		{
			get
			{
				return m_sAsmVersion;
			}
		}
	}
}
