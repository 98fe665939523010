/*
 * Describes a magnetic stripe reader's settings block as a table of 21 typed slots that the
 * Accessable base works over. Each static accessor carries the index of the slot it reads, so
 * msrParams[bufferMode] reaches Objects[0]. The default constructor fills the slots in that same
 * order. Slots 12 to 20 hold nested Accessable blocks (reserved characters, added fields, send
 * commands, flexible fields), each with its own slot table and accessors. The copy constructor
 * either rebuilds every slot from a source instance, copying nested fields one by one, or keeps
 * only what the base copy takes and clears the slot array.
 */
using System;  

using Symbol.Marshaller;

namespace Symbol.MagStripe
{
	/// <summary>
	/// Summary description for AccessMagStripeSetting.
	/// </summary>
	/// 
	internal class AccessMagStripeSetting : Accessable
	{
		#region Accessors
		/// <summary>
		/// Accessor indexes are positions in Objects and must match the slots the constructors
		/// fill. Reordering or inserting a setting means renumbering every later accessor and the
		/// matching Objects assignments in both constructors.
		/// </summary>
		public static UintObjectAccessor	bufferMode = new UintObjectAccessor(0);
		public static UintObjectAccessor	terminator = new UintObjectAccessor(1);
		public static StringObjectAccessor	preamble = new StringObjectAccessor(2);
		public static StringObjectAccessor	postamble = new StringObjectAccessor(3);
		public static UintObjectAccessor    trackSelection = new UintObjectAccessor(4);
		public static UintObjectAccessor	trackSeparator = new UintObjectAccessor(5);
		public static UintObjectAccessor	lrcSetting = new UintObjectAccessor(6);
		public static UintObjectAccessor	dataEditSetting = new UintObjectAccessor(7);
		public static UintObjectAccessor	decoderMode = new UintObjectAccessor(8);
		public static StringObjectAccessor	track1Format = new StringObjectAccessor(9);
		public static StringObjectAccessor	track2Format = new StringObjectAccessor(10);
		public static StringObjectAccessor	track3Format = new StringObjectAccessor(11);
		/// <summary>
		/// Slots 12 to 17 are six separate ReservedChar blocks. The generic ObjectAccessor is used
		/// here because these slots hold a nested Accessable rather than a single uint or string.
		/// </summary>
		public static ObjectAccessor		reservedChar1 = new ObjectAccessor(12); //_DLL_MAG_RESERVEDCHAR reservedChar
		public static ObjectAccessor		reservedChar2 = new ObjectAccessor(13); //_DLL_MAG_RESERVEDCHAR reservedChar
		public static ObjectAccessor		reservedChar3 = new ObjectAccessor(14); //_DLL_MAG_RESERVEDCHAR reservedChar
		public static ObjectAccessor		reservedChar4 = new ObjectAccessor(15); //_DLL_MAG_RESERVEDCHAR reservedChar
		public static ObjectAccessor		reservedChar5 = new ObjectAccessor(16); //_DLL_MAG_RESERVEDCHAR reservedChar
		public static ObjectAccessor		reservedChar6 = new ObjectAccessor(17); //_DLL_MAG_RESERVEDCHAR reservedChar
		/// <summary>
		/// Slots 18 to 20 hold the AddedField, SendCmd and FlexField blocks. The copy constructor's
		/// nested loop starts at 12, so it covers these as well as the reserved characters.
		/// </summary>
		public static ObjectAccessor		addedField = new ObjectAccessor(18);    //_DLL_MAG_ADDFIELD addedField
		public static ObjectAccessor		sendCmd = new ObjectAccessor(19);       //_DLL_MAG_SENDCMD sendCmd
		public static ObjectAccessor		flexibleField = new ObjectAccessor(20); //_DLL_MAG_FLEXFIELD flexibleField
		#endregion

		/// <summary>
		/// Works out to 21 + 0 = 21 slots. With UintCount at zero, every setting is counted as an
		/// object slot.
		/// </summary>
		public override int Count
		{
			get { return ObjCount + UintCount; }
		}
		private static int UintCount
		{
			get { return ( 0 ); }
		}

		/// <summary>
		/// Must equal the highest accessor index plus one (20 + 1 = 21). Both the array handed to
		/// the base and the upper bound of the copy loop use this value.
		/// </summary>
		private static int ObjCount
		{
			get { return ( 21 ); }
		}

		/// <summary>
		/// A fixed size reported for this block regardless of its contents; each nested class
		/// reports the same value.
		/// </summary>
		public override int MarshalSize
		{
			get
			{
				return ( 4096 );
			}
		}

		/// <summary>
		/// The array is allocated at ObjCount length before the body runs, and each slot is then
		/// filled in accessor order. Slot 5 starts at 0 while the other uint settings start at 48.
		/// The StringObject second argument is 11 for preamble and postamble but 5 for the three
		/// track-format strings.
		/// </summary>
		internal AccessMagStripeSetting() : base(UintCount, new Object[ObjCount])
		{
			Objects[0] = new UintObject( 48, 1 );											    //bufferMode
			Objects[1] = new UintObject( 48, 1 );											    //terminator
            Objects[2] = new StringObject("", 11, true);									    //preamble
            Objects[3] = new StringObject("", 11, true);									    //postamble
            Objects[4] = new UintObject( 48, 1 );											    //trackSelection
            Objects[5] = new UintObject( 0, 1 );											    //trackSeparator
            Objects[6] = new UintObject( 48, 1 );											    //lrcSetting
            Objects[7] = new UintObject( 48, 1 );											    //dataEdit
			Objects[8] = new UintObject( 48, 1 );											    //decoderMode
			Objects[9] = new StringObject("", 5, true);								            //trackOne
			Objects[10] = new StringObject("", 5, true);								        //trackTwo
			Objects[11] = new StringObject("", 5, true);								        //trackThree
			Objects[12] = new ReservedChar();                                                   //reservedChar1
			Objects[13] = new ReservedChar();                                                   //reservedChar2
			Objects[14] = new ReservedChar();                                                   //reservedChar3
			Objects[15] = new ReservedChar();                                                   //reservedChar4
			Objects[16] = new ReservedChar();                                                   //reservedChar5
			Objects[17] = new ReservedChar();                                                   //reservedChar6
			Objects[18] = new AddedField();														//addedField
			Objects[19] = new SendCmd();														//sendCmd
			Objects[20] = new FlexField();														//flexibleField   		
		}

		/// <summary>
		/// The base is copied first; the flag then decides between copying every slot into new
		/// objects and setting m_Objects to null.
		/// </summary>
		public AccessMagStripeSetting( AccessMagStripeSetting msrParams, bool bRecurseIntoSubClasses) : base(msrParams) 
			//Deep copy constructor
		{
			if(bRecurseIntoSubClasses)
			{
				// Scalar slots are rebuilt from the source's current values, read through the same
				// accessors. They keep the same constructor arguments as the default constructor,
				// so the copy has the same shape as a fresh instance.
				Objects[0] = new UintObject( msrParams[bufferMode], 1);
				Objects[1] = new UintObject( msrParams[terminator], 1);	 
				Objects[2] = new StringObject( msrParams[preamble], 11, true);	 
				Objects[3] = new StringObject( msrParams[postamble], 11, true); 
				Objects[4] = new UintObject( msrParams[trackSelection], 1);	 
				Objects[5] = new UintObject( msrParams[trackSeparator], 1);
				Objects[6] = new UintObject( msrParams[lrcSetting], 1);
				Objects[7] = new UintObject( msrParams[dataEditSetting], 1);
				Objects[8] = new UintObject( msrParams[decoderMode], 1);
				Objects[9] = new StringObject( msrParams[track1Format], 5, true);
				Objects[10] = new StringObject( msrParams[track2Format], 5, true);
				Objects[11] = new StringObject( msrParams[track3Format], 5, true);	
				//Reserved Characters
				Objects[12] = new ReservedChar();
				Objects[13] = new ReservedChar();
				Objects[14] = new ReservedChar();
				Objects[15] = new ReservedChar();
				Objects[16]  = new ReservedChar();
				Objects[17]  = new ReservedChar();
				// The nested blocks start as default instances here; their field values are only
				// filled in by the loop that follows.
				Objects[18] = new AddedField();
				Objects[19] = new SendCmd();
				Objects[20] = new FlexField();
				// The nested slots then take msrParams' values, field by field.
				for( int i = 12; i < ObjCount; i++ )
				{
					// The source and target field arrays are walked with the same index j. This
					// relies on the source's nested block having at least as many fields, in the
					// same order, which holds when it was built by these same nested constructors.
					// For example, slot 12 (ReservedChar) runs j from 0 to 2 and takes the uint
					// branch, while slot 19 (SendCmd) runs j from 0 to 3 and takes the string
					// branch.
					object[] from = ((Accessable)msrParams.Objects[i]).Objects;
					object[] to = ((Accessable)Objects[i]).Objects;
					for( int j = 0; j < to.Length; j++ )
					{
						// Only UintObject and StringObject fields are expected; any other field
						// type falls to the string branch, and its cast throws
						// InvalidCastException. Values are copied into the freshly built field
						// objects, so the copy holds its own field objects rather than the
						// source's.
						if( to[j] is UintObject )
							((UintObject)to[j]).u = ((UintObject)from[j]).u;
						else
							((StringObject)to[j]).s = ((StringObject)from[j]).s;
					}
				}
			}
			else
			{
				// Only the base part of msrParams is carried over in this branch; the 21 slots are
				// not populated.
				m_Objects=null; // This is not a deep-copy
			}
		}
 
		/// <summary>
		/// Class to access the track format structures directly.
		/// </summary>
		public class TrackFormat : Accessable
		{
			#region Accessors
			/// <summary>
			/// Six uint fields at indexes 0 to 5, matching the slots filled by the TrackFormat
			/// constructor.
			/// </summary>
			public static UintObjectAccessor	id = new UintObjectAccessor(0);
			public static UintObjectAccessor	format = new UintObjectAccessor(1);
			public static UintObjectAccessor	ssBits = new UintObjectAccessor(2);
			public static UintObjectAccessor	ssAscii = new UintObjectAccessor(3);
			public static UintObjectAccessor	esBits = new UintObjectAccessor(4);
			public static UintObjectAccessor	esAscii = new UintObjectAccessor(5);
			#endregion
    
			/// <summary>
			/// Works out to 6 + 0 = 6 slots.
			/// </summary>
			public override int Count
			{
				get { return (ObjCount + UintCount); }
			}

			private static int UintCount
			{
				get { return ( 0 ); }
			}
    
			private static int ObjCount
			{
				get { return ( 6 ); }
			}

			/// <summary>
			/// The same fixed size as the outer settings block.
			/// </summary>
			public override int MarshalSize
			{
				get
				{
					return ( 4096 );
				}
			}
    
			/// <summary>
			/// All six fields default to 48u. No slot of the outer settings table holds this block;
			/// that table keeps its track formats as plain strings.
			/// </summary>
			public TrackFormat(): base (UintCount, new Object[ObjCount])
			{
				Objects[0] = new UintObject(48u,1);
				Objects[1] = new UintObject(48u,1);
				Objects[2] = new UintObject(48u, 1);
				Objects[3] = new UintObject(48u, 1);
				Objects[4] = new UintObject(48u, 1);	
				Objects[5] = new UintObject(48u, 1);	
			}
			
		};  //TrackFormat

		/// <summary>
		/// Class to access the added filed structures directly.
		/// </summary>
		internal class AddedField  : Accessable
		{
			#region Accessors
			/// <summary>
			/// Six string fields at indexes 0 to 5.
			/// </summary>
			public static StringObjectAccessor	field1 = new StringObjectAccessor(0);
			public static StringObjectAccessor	field2 = new StringObjectAccessor(1);
			public static StringObjectAccessor	field3 = new StringObjectAccessor(2);
			public static StringObjectAccessor	field4 = new StringObjectAccessor(3);
			public static StringObjectAccessor	field5 = new StringObjectAccessor(4);
			public static StringObjectAccessor	field6 = new StringObjectAccessor(5);
			#endregion
    
			public override int Count
			{
				get { return (ObjCount + UintCount); }
			}

			private static int UintCount
			{
				get { return ( 0 ); }
			}
    
			private static int ObjCount
			{
				get { return ( 6 ); }
			}

			public override int MarshalSize
			{
				get
				{
					return ( 4096 );
				}
			}
    
			/// <summary>
			/// Each field starts empty with second argument 6. When this block sits in slot 18, the
			/// outer copy constructor overwrites each field's string from the source.
			/// </summary>
			public AddedField() : base(UintCount, new Object[ObjCount])
			{
				Objects[0] = new StringObject("", 6, true);
				Objects[1] = new StringObject("", 6, true);
				Objects[2] = new StringObject("", 6, true);
				Objects[3] = new StringObject("", 6, true);
				Objects[4] = new StringObject("", 6, true);	
				Objects[5] = new StringObject("", 6, true);	
			}
			
		}  //AddedField  

		/// <summary>
		/// Class to access the SendCmd structures directly.
		/// </summary>
		internal class SendCmd    : Accessable
		{
			#region Accessors
			/// <summary>
			/// Four string fields at indexes 0 to 3.
			/// </summary>
			public static StringObjectAccessor	cmd1 = new StringObjectAccessor(0);
			public static StringObjectAccessor	cmd2 = new StringObjectAccessor(1);
			public static StringObjectAccessor	cmd3 = new StringObjectAccessor(2);
			public static StringObjectAccessor	cmd4 = new StringObjectAccessor(3);
			#endregion
    
			public override int Count
			{
				get { return (ObjCount + UintCount); }
			}

			private static int UintCount
			{
				get { return ( 0 ); }
			}
    
			private static int ObjCount
			{
				get { return ( 4 ); }
			}

			public override int MarshalSize
			{
				get
				{
					return ( 4096 );
				}
			}
    
			/// <summary>
			/// Four empty strings, each with second argument 40.
			/// </summary>
			public SendCmd() : base(UintCount, new Object[ObjCount])
			{
				Objects[0] = new StringObject("", 40, true);
				Objects[1] = new StringObject("", 40, true);
				Objects[2] = new StringObject("", 40, true);
				Objects[3] = new StringObject("", 40, true);
			}
			
		}  //SendCmd


		/// <summary>
		/// Class to access the Flex Field structures directly.
		/// </summary>
		internal class FlexField   : Accessable
		{
            #region Accessors
            /// <summary>
            /// Names run ffld1 to ffld16 while indexes run 0 to 15, so each index is one less than
            /// the number in its name.
            /// </summary>
            public static StringObjectAccessor ffld1 = new StringObjectAccessor(0);
            public static StringObjectAccessor ffld2 = new StringObjectAccessor(1);
            public static StringObjectAccessor ffld3 = new StringObjectAccessor(2);
            public static StringObjectAccessor ffld4 = new StringObjectAccessor(3);
            public static StringObjectAccessor ffld5 = new StringObjectAccessor(4);
            public static StringObjectAccessor ffld6 = new StringObjectAccessor(5);
            public static StringObjectAccessor ffld7 = new StringObjectAccessor(6);
            public static StringObjectAccessor ffld8 = new StringObjectAccessor(7);
            public static StringObjectAccessor ffld9 = new StringObjectAccessor(8);
            public static StringObjectAccessor ffld10 = new StringObjectAccessor(9);
            public static StringObjectAccessor ffld11 = new StringObjectAccessor(10);
            public static StringObjectAccessor ffld12 = new StringObjectAccessor(11);
            public static StringObjectAccessor ffld13 = new StringObjectAccessor(12);
            public static StringObjectAccessor ffld14 = new StringObjectAccessor(13);
            public static StringObjectAccessor ffld15 = new StringObjectAccessor(14);
            public static StringObjectAccessor ffld16 = new StringObjectAccessor(15);
            #endregion

			public override int Count
			{
				get { return (ObjCount + UintCount); }
			}

			private static int UintCount
			{
				get { return ( 0 ); }
			}
    
			private static int ObjCount
			{
				get { return ( 16 ); }
			}

			public override int MarshalSize
			{
				get
				{
					return ( 4096 );
				}
			}
    
			/// <summary>
			/// Sixteen empty string fields, each with second argument 20; the slot count above must
			/// stay at 16 to match.
			/// </summary>
			public FlexField() : base(UintCount, new Object[ObjCount])
			{
				Objects[0] = new StringObject("", 20, true); 
				Objects[1] = new StringObject("", 20, true);
				Objects[2] = new StringObject("", 20, true);
				Objects[3] = new StringObject("", 20, true);
				Objects[4] = new StringObject("", 20, true);
				Objects[5] = new StringObject("", 20, true);
				Objects[6] = new StringObject("", 20, true);
				Objects[7] = new StringObject("", 20, true);
				Objects[8] = new StringObject("", 20, true);
				Objects[9] = new StringObject("", 20, true);
				Objects[10] = new StringObject("", 20, true);
				Objects[11] = new StringObject("", 20, true);
				Objects[12] = new StringObject("", 20, true);
				Objects[13] = new StringObject("", 20, true);
				Objects[14] = new StringObject("", 20, true);
				Objects[15] = new StringObject("", 20, true);
			}
			
		}  //FlexField
		
        /// <summary>
        /// Class to access the ReseveredChar structures directly.
        /// </summary>
        internal class ReservedChar : Accessable
        {

            #region Accessors
            /// <summary>
            /// Three uint fields at indexes 0 to 2.
            /// </summary>
            public static UintObjectAccessor format = new UintObjectAccessor(0);
            public static UintObjectAccessor sr_bits = new UintObjectAccessor(1);
            public static UintObjectAccessor sr_ascii = new UintObjectAccessor(2);
            #endregion

            public override int Count
            {
                get { return (ObjCount + UintCount); }
            }

            private static int UintCount
            {
                get { return (0); }
            }

            private static int ObjCount
            {
                get { return (3); }
            }

            public override int MarshalSize
            {
                get
                {
                    return (4096);
                }
            }

            /// <summary>
            /// All three fields start at 0, unlike most outer uint settings. The outer copy loop
            /// takes the uint branch for every one of them.
            /// </summary>
            public ReservedChar()
                : base(UintCount, new Object[ObjCount])
            {
                Objects[0] = new UintObject(0, 1);
                Objects[1] = new UintObject(0, 1);
                Objects[2] = new UintObject(0, 1);
            }

        }  //ReservedChar
    }; //AccessMagStripeSetting
}; //Symbol.MagStripe
