namespace Symbol.MagStripe
{
	/// <summary>
	/// This class encapsulates 1 reserved character inside the AccessMagStripeSetting class.
	/// </summary>
	public class ReservedChar
	{
		AccessMagStripeSetting				msrSetting;
		AccessMagStripeSetting.ReservedChar rc;
		int rcId = -1;

		/// <summary>
		/// id selects reserved slots 1 to 6 as 0 to 5. Any other id leaves rc null, and then every
		/// property throws.
		/// </summary>
		internal ReservedChar(AccessMagStripeSetting m_clsMagStripeSetting, int id)
		{
			msrSetting = m_clsMagStripeSetting; 
			rcId = id;
			switch (rcId)
			{
				case 0 :
					rc = (AccessMagStripeSetting.ReservedChar)msrSetting[AccessMagStripeSetting.reservedChar1];
					break;
				case 1 :
					rc = (AccessMagStripeSetting.ReservedChar)msrSetting[AccessMagStripeSetting.reservedChar2];
					break;
				case 2 :
					rc = (AccessMagStripeSetting.ReservedChar)msrSetting[AccessMagStripeSetting.reservedChar3];
					break;
				case 3 :
					rc = (AccessMagStripeSetting.ReservedChar)msrSetting[AccessMagStripeSetting.reservedChar4];
					break;
				case 4 :
					rc = (AccessMagStripeSetting.ReservedChar)msrSetting[AccessMagStripeSetting.reservedChar5];
					break;
				case 5 :
					rc = (AccessMagStripeSetting.ReservedChar)msrSetting[AccessMagStripeSetting.reservedChar6];
					break;
			

			}

		}

		/// <summary>
		/// return format of the reserved character
		/// </summary>
		public byte format {get {return (byte)rc[AccessMagStripeSetting.ReservedChar.format];} set {rc[AccessMagStripeSetting.ReservedChar.format] = value; msrSetting.Modified = true;}}

		/// <summary>
		/// return ASCII char of the reserved character
		/// </summary>
		public ushort sr_ascii {get{return (ushort)rc[AccessMagStripeSetting.ReservedChar.sr_ascii];} set {rc[AccessMagStripeSetting.ReservedChar.sr_ascii] = value; msrSetting.Modified = true;}}

	
		/// <summary>
		/// return bit pattern of the reserved character
		/// </summary>
		public ushort sr_bits {get {return (ushort)rc[AccessMagStripeSetting.ReservedChar.sr_bits];} set {rc[AccessMagStripeSetting.ReservedChar.sr_bits] = value; msrSetting.Modified = true;}}


	}
}
