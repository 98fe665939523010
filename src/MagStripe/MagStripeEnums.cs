namespace MagStripe
{
	/// <summary>
	/// Enums for MagStripe decoder modes
	/// </summary>
	public enum DecoderModes
	{
		/// <summary>
		/// The values are the digit characters, so STANDARD_DECODE converts to the integer 48, not
		/// 0.
		/// </summary>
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
		/// <summary>
		/// 0x30 to 0x37 are the characters '0' to '7'; the low three bits read as track flags, for
		/// example TRACK_1_3 is 0x35, whose low bits 5 combine track 1 (1) and track 3 (4).
		/// </summary>
		ANY_TRACK = 0x30,
		TRACK_1 = 0x31,
		TRACK_2 = 0x32,
		TRACK_1_2 = 0x33,
		TRACK_3 = 0x34,
		TRACK_1_3 = 0x35,
		TRACK_2_3 = 0x36,
		ALL_TRACKS = 0x37
	}
}
