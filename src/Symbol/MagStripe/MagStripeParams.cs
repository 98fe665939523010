/*
 * Presents the reader's configuration as typed properties over one shared AccessMagStripeSetting
 * snapshot, which Reader.Actions loads during construction. Getters read from that snapshot
 * through its indexer, and setters check lengths or ranges where needed before writing back into
 * it. Nothing reaches the device until SetParameters, which pushes the snapshot only while its
 * Modified flag is set and then clears the flag. The six ReservedChar objects are built over the
 * same snapshot with slots 0 to 5, so their changes travel in the same push. Save and Restore,
 * overrides of the API base, move values between the snapshot and a separate
 * AccessMagStripeSetting.
 */
using System;
using Symbol.Marshaller;
using Symbol.Attributes;

namespace Symbol.MagStripe
{
    //---------------------------------Reader Params Class---------------------------------//


    /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/Class[@name="MagStripeParams"]/*' />
    public class MagStripeParams : API
    {
        #region Public Members

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/Field[@name="ReservedChar1"]/*' />
        public ReservedChar ReservedChar1;
        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/Field[@name="ReservedChar2"]/*' />
        public ReservedChar ReservedChar2;
        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/Field[@name="ReservedChar3"]/*' />
        public ReservedChar ReservedChar3;
        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/Field[@name="ReservedChar4"]/*' />
        public ReservedChar ReservedChar4;
        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/Field[@name="ReservedChar5"]/*' />
        public ReservedChar ReservedChar5;
        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/Field[@name="ReservedChar6"]/*' />
        public ReservedChar ReservedChar6;

        /// <summary>
        /// Reader whose Actions object loads and stores the settings.
        /// </summary>
        private Reader m_clsReader;
        /// <summary>
        /// Shared snapshot that every property and all six ReservedChar objects read and write; it
        /// is internal so the owning code can reach it.
        /// </summary>
        internal AccessMagStripeSetting m_clsMagStripeSetting;

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/Constructor[@name="MagStripeParams"]/*' />
        public MagStripeParams(Reader clsReader)
            : base()
        {
            m_clsReader = clsReader;
            
            // Must be loaded before the ReservedChar objects are built, because they are handed
            // this instance.
            m_clsMagStripeSetting = GetParameters();

            // Each wrapper gets the shared snapshot and its own slot index from 0 to 5, six slots
            // in line with MaxReservedCharNum.
            ReservedChar1 = new ReservedChar(m_clsMagStripeSetting, 0);
            ReservedChar2 = new ReservedChar(m_clsMagStripeSetting, 1);
            ReservedChar3 = new ReservedChar(m_clsMagStripeSetting, 2);
            ReservedChar4 = new ReservedChar(m_clsMagStripeSetting, 3);
            ReservedChar5 = new ReservedChar(m_clsMagStripeSetting, 4);
            ReservedChar6 = new ReservedChar(m_clsMagStripeSetting, 5);
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="Text_get"]/*' />
        public override string Text
        {
            get
            {
                return "Parameters";
            }
        }


        #endregion

        #region MagStripeReader Native Properties

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="BufferMode_get"]/*' />
        internal BufferModes BufferMode
        {
            get
            {
                // Enum values are stored as UInt32 and cast back through int. The setter does no
                // range check, so any value of the enum type is stored as given, including an
                // undefined one, and it comes back unchanged.
                return (BufferModes)(int) m_clsMagStripeSetting[AccessMagStripeSetting.bufferMode];
            }
            set
            {
                m_clsMagStripeSetting[AccessMagStripeSetting.bufferMode] = (UInt32) value;
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="Terminator_get"]/*' />
        [PropertyValue("None",      TerminatorChars.NO_TERM_MODE)]
        [PropertyValue("CR,LF",     TerminatorChars.CR_LF_MODE)]
        [PropertyValue("CR",        TerminatorChars.CR_MODE)]
        [PropertyValue("LF",        TerminatorChars.LF_MODE)]
        [PropertyName( "Terminator" )]
        [PropertyType( typeof( TerminatorChars ), "TerminatorChars" )]
        public TerminatorChars Terminator
        {
            get
            {
                return (TerminatorChars)(int) m_clsMagStripeSetting[AccessMagStripeSetting.terminator];
            }
            set
            {
                m_clsMagStripeSetting[AccessMagStripeSetting.terminator] = (UInt32) value;
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="Preamble_get"]/*' />
        [PropertyType(typeof(string), "String")]
        [PropertyName("Preamble")]
        public string Preamble
        {
            get
            {
                // The indexer's result is cast to string here.
                return (string)m_clsMagStripeSetting[AccessMagStripeSetting.preamble];
            }
            set
            {
                // Allows at most 10 characters: a 10-character preamble is stored, while an
                // 11-character one throws MSR3000_ERR_SIZE and leaves the snapshot unchanged. A
                // null value throws NullReferenceException at the Length check.
                if (value.Length > MagStripeMarshal.MaxPrePostSize)
                {
                    // Post/Preamble is too long. Illegal value!
                    throw new Symbol.Exceptions.OperationFailureException("Preamble", Results.MSR3000_ERR_SIZE);
                }

                m_clsMagStripeSetting[AccessMagStripeSetting.preamble] = value;
            }
        }
        
        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="Postamble_get"]/*' />
        [PropertyType( typeof( string ), "String" )]
        [PropertyName( "Postamble" )]
        public string Postamble
        {
            get
            {
                return (string)m_clsMagStripeSetting[AccessMagStripeSetting.postamble];
            }
            set
            {
                // Same 10-character limit as Preamble, with the same behaviour on longer or null
                // input.
                if (value.Length > MagStripeMarshal.MaxPrePostSize)
                {
                    // Post/Preamble is too long. Illegal value!
                    throw new Symbol.Exceptions.OperationFailureException("Postamble", Results.MSR3000_ERR_SIZE);
                }
                m_clsMagStripeSetting[AccessMagStripeSetting.postamble] = value;
            }
        }
        
        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="TrackSelection_get"]/*' />
        [PropertyValue("Track1,2", TrackSelections.TRACK_1_2)]
        [PropertyValue("AnyTrack", TrackSelections.ANY_TRACK)]
        [PropertyValue("Track1", TrackSelections.TRACK_1)]
        [PropertyName( "TrackSelection" )]
        [PropertyType( typeof( TrackSelections ), "TrackSelections" )]
        [PropertyValue("AllTracks", TrackSelections.ALL_TRACKS)]
        [PropertyValue("Track2", TrackSelections.TRACK_2)]
        [PropertyValue("Track3", TrackSelections.TRACK_3)]
        [PropertyValue("Track1,3", TrackSelections.TRACK_1_3)]
        [PropertyValue("Track2,3", TrackSelections.TRACK_2_3)]
        public TrackSelections TrackSelection
        {
            get
            {
                return (TrackSelections)(int) m_clsMagStripeSetting[AccessMagStripeSetting.trackSelection];
            }
            set
            {
                m_clsMagStripeSetting[AccessMagStripeSetting.trackSelection] = (UInt32) value;
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="TrackSeparator_get"]/*' />
        [PropertyType( typeof( int ), "int" )]
		[PropertyRange(0, 255, 1)]
        [PropertyName( "TrackSeparator" )]
        public int TrackSeparator
        {
            get
            {
                return (int)m_clsMagStripeSetting[AccessMagStripeSetting.trackSeparator];
            }
            set
            { 
                // Accepts 0 through 255 inclusive, the range also given in PropertyRange. For
                // example, 255 is stored, while 256 or -1 throws MSR3000_ERR_PARAMETER and leaves
                // the snapshot as it was.
                if (value > 255 || value < 0)
                {
                    throw new Symbol.Exceptions.OperationFailureException("TrackSeparator", Results.MSR3000_ERR_PARAMETER);
                }
                // After the check the value is non-negative, so the UInt32 cast keeps it
                // unchanged.
                m_clsMagStripeSetting[AccessMagStripeSetting.trackSeparator] = (UInt32) value;
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="LRCSetting_get"]/*' />
        [PropertyType( typeof( LRCSettings ), "LRCSettings" )]
        [PropertyValue("NoLRC", LRCSettings.NO_LRC)]
        [PropertyName( "LRC Setting" )]
        [PropertyValue("SendLRC", LRCSettings.SEND_LRC)]
        public LRCSettings LRCSetting
        {
            get
            {
                return (LRCSettings)(int) m_clsMagStripeSetting[AccessMagStripeSetting.lrcSetting];
            }
            set
            {
                m_clsMagStripeSetting[AccessMagStripeSetting.lrcSetting] = (UInt32) value;
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="DataEditSetting_get"]/*' />
        public DataEditSettings DataEditSetting
        {
            get
            {
                return (DataEditSettings)(int) m_clsMagStripeSetting[AccessMagStripeSetting.dataEditSetting];
            }
            set
            {
                m_clsMagStripeSetting[AccessMagStripeSetting.dataEditSetting] = (UInt32) value;
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="DecoderMode_get"]/*' />
        [PropertyName("DecoderMode")]
        [PropertyType(typeof(DecoderModes), "DecoderModes")]
        [PropertyValue("GenericDecode", DecoderModes.GENERIC_DECODE)]
        [PropertyValue("RawDecode", DecoderModes.RAW_DECODE)]
        [PropertyValue("StandardDecode", DecoderModes.STANDARD_DECODE)]
        public DecoderModes DecoderMode
        {
            get
            {
                return (DecoderModes)(int) m_clsMagStripeSetting[AccessMagStripeSetting.decoderMode];
            }
            set
            {
                m_clsMagStripeSetting[AccessMagStripeSetting.decoderMode] = (UInt32) value;
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="Track1Format_get"]/*' />
        public string Track1Format
        {
            get
            {
                // This indexer key returns a string directly, unlike the preamble keys, which need
                // a cast.
                return m_clsMagStripeSetting[AccessMagStripeSetting.track1Format];
            }
            set
            { 
                // Allows at most 5 characters: "12345" is stored, while "123456" throws
                // MSR3000_ERR_SIZE. A null value throws at the Length check.
                if (value.Length > MagStripeMarshal.TrackFormatLength)
                {
                    // Track Format is too long. Illegal value!
                    throw new Symbol.Exceptions.OperationFailureException( "Track1Format", Results.MSR3000_ERR_SIZE );
                }
                m_clsMagStripeSetting[AccessMagStripeSetting.track1Format] = value;
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="Track2Format_get"]/*' />
        public string Track2Format
        {
            get
            {
                return m_clsMagStripeSetting[AccessMagStripeSetting.track2Format];
            }
            set
            {
                // Same 5-character limit as Track1Format.
                if (value.Length > MagStripeMarshal.TrackFormatLength)
                {
                    // Track Format is too long. Illegal value!
                    throw new Symbol.Exceptions.OperationFailureException("Track2Format", Results.MSR3000_ERR_SIZE);
                }
                m_clsMagStripeSetting[AccessMagStripeSetting.track2Format] = value;
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="Track3Format_get"]/*' />
        public string Track3Format
        {
            get
            {
                return m_clsMagStripeSetting[AccessMagStripeSetting.track3Format];
            }
            set
            {
                // Same 5-character limit as Track1Format.
                if (value.Length > MagStripeMarshal.TrackFormatLength)
                {
                    // Track Format is too long. Illegal value!
                    throw new Symbol.Exceptions.OperationFailureException("Track3Format", Results.MSR3000_ERR_SIZE);
                }
                m_clsMagStripeSetting[AccessMagStripeSetting.track3Format] = value;
            }
        }

        #endregion

        #region Support

        /// <include file="_MSR_CF35_Docs.xml" path='MSR_CF35/Params/CustomMethod[@name="Save"]/*'/>
        protected override object Save(bool bRecurseIntoSubClasses)
        {
            AccessMagStripeSetting clsSaveInfo;
            // Builds a separate AccessMagStripeSetting from the current snapshot, passing the
            // recursion flag through, and returns it as an opaque object for a later Restore.
            clsSaveInfo = new AccessMagStripeSetting(m_clsMagStripeSetting, bRecurseIntoSubClasses);
          
            return clsSaveInfo;
        }

        /// <include file="_MSR_CF35_Docs.xml" path='MSR_CF35/Params/CustomMethod[@name="Restore"]/*'/>
        protected override void Restore(object SaveInfo)
        {
            // A null SaveInfo is ignored. Any exception inside, including a failed cast when
            // SaveInfo is another type, is swallowed, and whatever was assigned before the failure
            // stays in place.
            if (SaveInfo != null)
            {
                try
                {
                    AccessMagStripeSetting clsPrevSettings = (AccessMagStripeSetting)SaveInfo;

                    // Uints are always replaced, while Objects are replaced only when the saved
                    // copy has them, so a null saved Objects keeps the current ones.
                    m_clsMagStripeSetting.Uints = clsPrevSettings.Uints;
                    if (clsPrevSettings.Objects != null ) m_clsMagStripeSetting.Objects = clsPrevSettings.Objects;
                    // Marking the snapshot as modified makes the next SetParameters push the
                    // restored values to the reader.
                    m_clsMagStripeSetting.Modified = true;
                }
                catch
                {
                }
            }
        }

        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="GetParameters"]/*' />
        internal AccessMagStripeSetting GetParameters()
        {
            // Delegates the read to the reader's Actions object, which returns the snapshot used
            // by all properties.
            return m_clsReader.Actions.GetParameters();
        }
        
        /// <include file='_MSR_CF35_Docs.xml' path='MSR_CF35/Params/CustomMethod[@name="SetParameters"]/*' />
        internal void SetParameters()
        {
            // Skips the device call when nothing has changed. The flag is cleared only after
            // Actions.SetParameters returns, so if that call throws, the flag stays set and the
            // next call tries again.
            if (m_clsMagStripeSetting.Modified)
            {
                m_clsReader.Actions.SetParameters(m_clsMagStripeSetting);
                m_clsMagStripeSetting.Modified = false;
            }
        }

        #endregion

    }
}
