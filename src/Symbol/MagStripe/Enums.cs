namespace Symbol.MagStripe
{
	/// <summary>
	/// MagStripe State Enumerations
	/// </summary>
	public enum States
	{
		STOPPED = 0,
		IDLE = 1,
		READY = 2,
		CLOSING = 3,

		/// <summary>
		/// FIRST and LAST bound the range of valid states for loops and range checks, and must be
		/// updated when a state is added.
		/// </summary>
		FIRST = STOPPED,
		LAST = CLOSING
	};

	/// <summary>
	/// MagStripe event types
	/// </summary>
	public enum EventTypes
	{
		STATE_CHANGE = 0,
		ERROR = 1,
        
		/// <summary>
		/// FIRST and LAST bound the event types and must follow any new member.
		/// </summary>
		FIRST = STATE_CHANGE,
		LAST = ERROR
	};

	/// <summary>
	/// Enums for MagStripe decoder modes
	/// </summary>
	public enum DecoderModes
	{
		STANDARD_DECODE = '0',
		GENERIC_DECODE = '1',
		RAW_DECODE = '2'
	};


	/// <summary>
	/// Enums for LRC on/off modes
	/// </summary>
	public enum LRCSettings
	{
		NO_LRC = '0',
		SEND_LRC = '1'
	};

	/// <summary>
	/// Enums for Terminator on/off modes
	/// </summary>
	public enum TerminatorChars
	{
		CR_LF_MODE = '0',
		CR_MODE = '1',
		LF_MODE = '2',
		NO_TERM_MODE = '3'
	};

	/// <summary>
	/// Enums for tracks sent to the host
	/// </summary>
	public enum TrackSelections
	{
		ANY_TRACK = 0x30,
		TRACK_1 = 0x31,
		TRACK_2 = 0x32,
		TRACK_1_2 = 0x33,
		TRACK_3 = 0x34,
		TRACK_1_3 = 0x35,
		TRACK_2_3 = 0x36,
		ALL_TRACKS = 0x37
	}


	/// <summary>
	/// Enums for buffer modes
	/// </summary>
	internal enum BufferModes
	{
		/// <summary>
		/// Character values like the other mode enums: UNBUFFERED_MODE is '0', integer 48.
		/// </summary>
		UNBUFFERED_MODE = '0',
		BUFFERED_MODE = '1'
	};


	/// <summary>
	/// Data Edit modes
	/// </summary>
	public enum DataEditSettings
	{
		/// <summary>
		/// Uses digit characters as the other mode enums do, so DISABLE_DATA_EDIT is 48, not 0.
		/// </summary>
		DISABLE_DATA_EDIT = '0',
		ENABLE_DATA_MATCH = '1',
		ENABLE_DATA_NOMATCH = '2'
	};
}
