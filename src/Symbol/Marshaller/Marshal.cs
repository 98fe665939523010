/*
 * Lays values out in unmanaged memory at byte offsets. Every MarshalTo and UnmarshalFrom takes an
 * offset and returns the offset just past what it wrote or read, so callers chain fields one after
 * another; GapObject only advances the offset. Accessable composes a record: a block of 32-bit
 * values followed by nested MarshalObject fields, with indexers that read and write them and set a
 * Modified flag. AllocMarshalPtr and FreeMarshalPtr give a buffer sized by MarshalSize.
 */
using System;
using System.Runtime.InteropServices;
using Symbol.Exceptions;
using Symbol.Marshaller;
using Symbol.Attributes;

namespace Symbol.Marshaller
{
	public abstract class MarshalObject 
	{
		public virtual int MarshalSize
		{
			get { return 0; }
		}
		public virtual bool HasStructInfo
		{
			get { return true; }
		}
		/// <summary>
		/// Allocates nothing and returns IntPtr.Zero when MarshalSize is zero, which it is unless a
		/// subclass overrides it. With struct info on, SymbolMarshal.MarshalStructInfoTo is called
		/// on the new block before it is returned.
		/// </summary>
		public virtual IntPtr AllocMarshalPtr()
		{
			IntPtr ptr = System.IntPtr.Zero;
			if( (MarshalSize) > 0 )
			{
				ptr = SymbolMarshal.AllocHGlobal( MarshalSize );
				if ( ( HasStructInfo ) && ( ptr != IntPtr.Zero) )
				{
					SymbolMarshal.MarshalStructInfoTo(ptr, 0, MarshalSize, 8);
				}
			}
			return ptr;
		}
		/// <summary>
		/// Zero pointers are ignored, so the result of a failed or empty AllocMarshalPtr can be
		/// passed here.
		/// </summary>
		public virtual void FreeMarshalPtr( IntPtr pPtr )
		{
			if( pPtr != System.IntPtr.Zero)
			{
				SymbolMarshal.FreeHGlobal(pPtr);
			}
		}
		public abstract int MarshalTo( IntPtr pPtr, int nOffset );
		public abstract int UnmarshalFrom( IntPtr pPtr, int nOffset );
		protected MarshalObject() { }
	}
	public class GapObject : MarshalObject
	{
		/// <summary>
		/// Number of bytes skipped; neither method touches memory.
		/// </summary>
		private int m_len;
		public GapObject( int len )
		{
			m_len = len;
		}
		public override int MarshalTo(IntPtr pPtr, int nOffset)
		{
			// Just increment the offset by length
			return nOffset+m_len;
		}
		public override int UnmarshalFrom(IntPtr pPtr, int nOffset)
		{
			// Just increment the offset by length
			return nOffset+m_len;
		}
	}
	[CLSCompliant(false)]
	public class UintObject : MarshalObject
	{
		private uint m_u;
		private int m_len;
		public UintObject()
		{
			m_u = 0;
			m_len = 4;
		}
		public UintObject( uint u )
		{
			m_u = u;
			m_len = 4;
		}
		/// <summary>
		/// Only widths of 1, 2 and 4 bytes are accepted; any other width throws
		/// WrongMarshalSizeException.
		/// </summary>
		public UintObject( uint u, int len )
		{
			m_u = u;
			switch( len )
			{
				default:
					throw new WrongMarshalSizeException("UintObject.m_len");
				case 1:
				case 2:
				case 4:
					m_len = len;
					break;
			}
		}
		public override int MarshalTo(IntPtr pPtr, int nOffset)
		{
			switch( m_len )
			{
				case 1:
					// Narrower widths keep only the low bytes: 300 with width 1 is written as 44.
					return SymbolMarshal.MarshalByteTo(pPtr, nOffset, (byte)m_u);
				case 2:
					return SymbolMarshal.MarshalWordTo(pPtr, nOffset, (ushort)m_u);
				case 4:
					return SymbolMarshal.MarshalDwordTo(pPtr, nOffset, m_u);
				default:
					throw new WrongMarshalSizeException("UintObject.MarshalTo");
			}
		}
		public override int UnmarshalFrom(IntPtr pPtr, int nOffset)
		{
			switch( m_len )
			{
				case 1:
				{
					byte b = 0;
					nOffset = SymbolMarshal.UnmarshalByteFrom(pPtr,nOffset, ref b);
					// Narrow reads are zero-extended into m_u.
					m_u = b;
					return nOffset;
				}
				case 2:
				{
					ushort w = 0;
					nOffset = SymbolMarshal.UnmarshalWordFrom(pPtr,nOffset, ref w);
					m_u = w;
					return nOffset;
				}
				case 4:
					return SymbolMarshal.UnmarshalDwordFrom(pPtr,nOffset, ref m_u);
				default:
					throw new WrongMarshalSizeException("UintObject.MarshalTo");
			}
		}
		public uint u
		{
			get { return m_u; }
			set { m_u = value; }
		}
	}
	public class FloatObject : MarshalObject
	{
		private float m_float;
		public FloatObject()
		{
			m_float = 0;
		}
		public FloatObject( float f )
		{
			m_float = f;
		}
		public override int MarshalSize
		{
			get { return 4; }
		}
		/// <summary>
		/// The float's bytes go through a 4-byte temporary block and are then copied one at a time,
		/// so the target offset need not be aligned; the bytes keep the machine's native order.
		/// </summary>
		public override int MarshalTo(IntPtr pPtr, int nOffset)
		{
			float[] outF;
			outF = new float[1];
			outF[0] = m_float;
			byte fb = 0;
			IntPtr fbp = SymbolMarshal.AllocHGlobal( 4 );
			Marshal.Copy( outF, 0, fbp, 1 );
			for( int i = 0 ; i < 4 ; i++ )
			{
				fb = Marshal.ReadByte( fbp, i );
				Marshal.WriteByte(pPtr, nOffset, fb);
				nOffset++;
			}
			SymbolMarshal.FreeHGlobal( fbp );
			return nOffset;
		}
		public override int UnmarshalFrom(IntPtr pPtr, int nOffset)
		{
			float[] inF;
			inF = new float[1];
			IntPtr fbp = SymbolMarshal.AllocHGlobal( 4 );
			byte fb;
			for( int i = 0 ; i < 4 ; i++ )
			{
				// Mirror of MarshalTo: gathers 4 bytes from the source into the temporary block,
				// then reads them back as one float.
				fb = Marshal.ReadByte(pPtr, nOffset);
				Marshal.WriteByte( fbp, i, fb );
				nOffset++;
 			}
			Marshal.Copy( fbp, inF, 0, 1 );
			m_float = inF[0];
			SymbolMarshal.FreeHGlobal( fbp );
			return nOffset;
		}
		public float f
		{
			get { return m_float; }
			set { m_float = value; }
		}
	}
	public class StringObject : MarshalObject
	{
		private string m_s;
		private int m_len;
		private bool m_bAscii;
		/// <summary>
		/// Constructors without a length use 260, and without the flag the text is not ASCII; the
		/// length and flag are handed to SymbolMarshal as they stand.
		/// </summary>
		public StringObject()
		{
			m_s = "";
			m_len = 260;
			m_bAscii = false;
		}
		public StringObject( string s )
		{
			m_s = s;
			m_len = 260;
			m_bAscii = false;
		}
		public StringObject( int len )
		{
			m_s = "";
			m_len = len;
			m_bAscii = false;
		}
		public StringObject( bool bAscii )
		{
			m_s = "";
			m_len = 260;
			m_bAscii = bAscii;
		}
		public StringObject( string s, int len )
		{
			m_s = s;
			m_len = len;
			m_bAscii = false;
		}
		public StringObject( int len, bool bAscii )
		{
			m_s = "";
			m_len = len;
			m_bAscii = bAscii;
		}
		public StringObject( string s, int len, bool bAscii )
		{
			m_s = s;
			m_len = len;
			m_bAscii = bAscii;
		}
		public override int MarshalTo(IntPtr pPtr, int nOffset)
		{
			return SymbolMarshal.MarshalStringTo( pPtr, nOffset, m_s, m_len, IsAscii );
		}
		public override int UnmarshalFrom(IntPtr pPtr, int nOffset)
		{
			return SymbolMarshal.UnmarshalStringFrom( pPtr, nOffset, ref m_s, m_len, IsAscii );
		}
		public string s
		{
			get { return m_s; }
			set { m_s = value; }
		}
		public bool IsAscii
		{
			get { return m_bAscii; }
		}
		public int Length
		{
			get { return m_len; }
		}
	}
	[CLSCompliant(false)]
	public abstract class Accessable : MarshalObject
	{
		public Accessable()
		{
			m_uParams	= null;
			m_nOffset	= 0;
			m_Objects	= null;
		}
		public Accessable( int nSize )
		{
			m_uParams	= new uint[ nSize ];
			m_nOffset	= 0;
			m_Objects	= null;
		}
		public Accessable( int nSize, int nOffset )
		{
			m_uParams	= new uint[ nSize ];
			m_nOffset	= nOffset;
			m_Objects	= null;
		}
		/// <summary>
		/// Every element must be a MarshalObject, since marshalling casts each one.
		/// </summary>
		public Accessable( int nSize, object[] Objects )
		{
			m_uParams	= new uint[ nSize ];
			m_nOffset	= 0;
			m_Objects	= Objects;
		}
		public Accessable( int nSize, int nOffset, object[] Objects )
		{
			m_uParams	= new uint[ nSize ];
			m_nOffset	= nOffset;
			m_Objects	= Objects;
		}
		public Accessable( Accessable a )
		{
			// Array Clone is shallow, so the copy shares the nested MarshalObject instances with
			// the source; its own Modified flag starts false.
			m_uParams	= ( a.m_uParams == null ) ? null : (uint[])a.m_uParams.Clone();
			m_nOffset	= a.m_nOffset;
			if( a.m_Objects == null )
			{
				m_Objects = null;
			}
			else
			{
				m_Objects	= (object[])a.m_Objects.Clone();
			}
		}
		/// <summary>
		/// Layout: every uint as a 4-byte value in array order, then each object in turn. Example:
		/// 3 uints and a StringObject at offset 0 put the string at offset 12.
		/// </summary>
		public override int MarshalTo(IntPtr pPtr, int nOffset)
		{
			if( m_uParams != null )
			{
				if( m_uParams.Length > 0 )
				{
					foreach( uint u in m_uParams )
					{
						nOffset = SymbolMarshal.MarshalDwordTo(pPtr,nOffset, u);
					}
				}
			}
			if( m_Objects != null )
			{
				if( m_Objects.Length > 0 )
				{
					foreach( MarshalObject mo in m_Objects )
					{
						nOffset = mo.MarshalTo(pPtr, nOffset);
					}
				}
			}
			return nOffset;
		}
		public override int UnmarshalFrom(IntPtr pPtr, int nOffset)
		{
			if( m_uParams != null )
			{
				if( m_uParams.Length > 0 )
				{
					for( int i = 0 ; i < m_uParams.Length ; i ++ )
					{
						nOffset = SymbolMarshal.UnmarshalDwordFrom(pPtr, nOffset, ref m_uParams[i]);
					}
				}
			}
			if( m_Objects != null )
			{
				if( m_Objects.Length > 0 )
				{
					foreach( MarshalObject mo in m_Objects )
					{
						nOffset = mo.UnmarshalFrom(pPtr, nOffset);
					}
				}
			}
			return nOffset;
		}
		public virtual bool Modified
		{
			get { return m_bModified; }
			set { m_bModified = value; }
		}
		public object[] Objects
		{
			get { return m_Objects; }
			set { m_Objects = value; }
		}
		public uint[] Uints
		{
			get { return m_uParams; }
			set { m_uParams = value; }
		}
		/// <summary>
		/// Indexes are shifted by m_nOffset: with offset 2, this[1] is m_uParams[3]. This raw
		/// indexer does not set Modified; the accessor indexers below do.
		/// </summary>
		public virtual uint this[ int index ]
		{
			get { return m_uParams[index+m_nOffset]; }
			set { m_uParams[index+m_nOffset]=value; }
		}
		public virtual uint this[ UintAccessor a ]
		{
			get { return this[a.i]; }
			set{ this[a.i] = value; Modified = true; }
		}
		public virtual bool this[ BoolAccessor a ]
		{
			// Any nonzero value reads as true; true is written as 1.
			get {	return this[a.i]!=0;	}
			set {	this[a.i] = ( value ) ? (uint)1 : (uint)0;		Modified = true;	}
		}
		public virtual object this[ ObjectAccessor a ]
		{
			// Without an object array, reads give null and writes are dropped without setting
			// Modified.
			get {	return ((m_Objects!=null)?m_Objects[a.i]:null);	}
			set {	if( m_Objects != null ){m_Objects[a.i]=value;	Modified = true;}	 }
		}
		public virtual uint this[ UintObjectAccessor a ]
		{
			// Reaches the object through the ObjectAccessor indexer and casts it; a missing array
			// or a wrong element type throws.
			get {	return ((UintObject)this[(ObjectAccessor)a]).u;		}
			set {	((UintObject)this[(ObjectAccessor)a]).u=value;		Modified = true;	}
		}
		public virtual string this[ StringObjectAccessor a ]
		{
			get {	return ((StringObject)this[(ObjectAccessor)a]).s;	}
			set {	((StringObject)this[(ObjectAccessor)a]).s=value;	Modified = true;	}
		}
		public virtual float this[ FloatObjectAccessor a ]
		{
			get {	return ((FloatObject)this[(ObjectAccessor)a]).f;	}
			set {	((FloatObject)this[(ObjectAccessor)a]).f=value;		Modified = true;	}
		}
		public abstract int Count
		{
			get;
		}
		/// <summary>
		/// Set to true by every accessor indexer write; only the Modified setter clears it.
		/// </summary>
		protected internal bool m_bModified;
		protected internal int m_nOffset;
		protected internal uint[] m_uParams;
		protected internal object[] m_Objects;
	}
}
