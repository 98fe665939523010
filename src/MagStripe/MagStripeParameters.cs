/*
 * Holds one configuration of magnetic stripe reader settings as plain properties with defaults:
 * standard decoding, no LRC, no terminator, any track, empty preamble, postamble and track
 * formats, and a track separator of 0. Only TrackSeparator checks its input. Each of the six
 * reserved characters starts as its own ReservedChar instance, so changing one never changes
 * another.
 */
using System;

namespace MagStripe
{
	public class MagStripeParameters															/* Defines all of the MSR Stripe parameters */
	{
		private DecoderModes myDecoderMode = DecoderModes.STANDARD_DECODE;
		public DecoderModes DecoderMode	/* MSR decoder mode (standard/generic/raw) */
		{
			get { return myDecoderMode; }
			set { myDecoderMode = value; }
		}
		private LRCSettings myLRCSetting = LRCSettings.NO_LRC;
		public LRCSettings LRCSetting	/* LRC send/no send setting */
		{
			get { return myLRCSetting; }
			set { myLRCSetting = value; }
		}
		private string myPreamble = "";
		public string Preamble			/* preamble characters */
		{
			get { return myPreamble; }
			set { myPreamble = value; }
		}
		private string myPostamble = "";
		public string Postamble			/* postamble characters */
		{
			get { return myPostamble; }
			set { myPostamble = value; }
		}
		private TerminatorChars myTerminator = TerminatorChars.NO_TERM_MODE;
		public TerminatorChars Terminator	/* terminator characters */
		{
			get { return myTerminator; }
			set { myTerminator = value; }
		}
		private string myTrack1Format = "";
		public string Track1Format		/* track 1's format/mask */
		{
			get { return myTrack1Format; }
			set { myTrack1Format = value; }
		}
		private string myTrack2Format = "";
		public string Track2Format		/* track 2's format/mask */
		{
			get { return myTrack2Format; }
			set { myTrack2Format = value; }
		}
		private string myTrack3Format = "";
		public string Track3Format		/* track 3's format/mask */
		{
			get { return myTrack3Format; }
			set { myTrack3Format = value; }
		}
		private TrackSelections myTrackSelection = TrackSelections.ANY_TRACK;
		public TrackSelections TrackSelection	/* track selection for transmitted data */
		{
			get { return myTrackSelection; }
			set { myTrackSelection = value; }
		}
		/// <summary>
		/// Stored as an int but limited to one byte, 0 through 255, by the setter.
		/// </summary>
		private int myTrackSeparator = 0;
		public int TrackSeparator											/* track separator */
		{
			get { return myTrackSeparator; }
			set 
			{ 
				// Anything outside 0..255, such as 256 or -1, throws before the field is written,
				// so the old value stays. The message is "TrackSeparator" followed by the enum
				// member's name, because ToString on an enum value returns that name.
				if  ((value > 255) || (value < 0)) 
				{
					throw new System.Exception("TrackSeparator" + Symbol.Results.MSR3000_ERR_PARAMETER.ToString());
				} 
				myTrackSeparator = value;
			}
		}
        /// <summary>
        /// Created here rather than left null, so callers can set format, sr_ascii and sr_bits
        /// straight away without assigning a new ReservedChar first.
        /// </summary>
        private ReservedChar myReservedChar1 = new ReservedChar();
		/// <summary>
		/// The setter keeps the given reference and may store null, so a caller that reads the
		/// property again after assigning null must check for it.
		/// </summary>
		public ReservedChar ReservedChar1								/* reserved character 1 */
		{
			get { return myReservedChar1; }
			set { myReservedChar1 = value; }
		}
        private ReservedChar myReservedChar2 = new ReservedChar();
		public ReservedChar ReservedChar2								/* reserved character 2 */
		{
			get { return myReservedChar2; }
			set { myReservedChar2 = value; }
		}
        private ReservedChar myReservedChar3 = new ReservedChar();
		public ReservedChar ReservedChar3								/* reserved character 3 */
		{
			get { return myReservedChar3; }
			set { myReservedChar3 = value; }
		}
        private ReservedChar myReservedChar4 = new ReservedChar();
		public ReservedChar ReservedChar4								/* reserved character 4 */
		{
			get { return myReservedChar4; }
			set { myReservedChar4 = value; }
		}
        private ReservedChar myReservedChar5 = new ReservedChar();
		public ReservedChar ReservedChar5								/* reserved character 5 */
		{
			get { return myReservedChar5; }
			set { myReservedChar5 = value; }
		}
        private ReservedChar myReservedChar6 = new ReservedChar();
		public ReservedChar ReservedChar6								/* reserved character 6 */
		{
			get { return myReservedChar6; }
			set { myReservedChar6 = value; }
		}
	}
}
