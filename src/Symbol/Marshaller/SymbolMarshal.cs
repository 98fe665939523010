using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Symbol.Exceptions;
using Symbol.Marshaller;

namespace Symbol.Marshaller
{
	/// <summary>
	/// Defines constants, methods, and classes to allow marshalling structures 
	/// between managed and unmanaged code. 
	/// </summary>
	[CLSCompliant(false)]
	public class SymbolMarshal
	{
		
		public static IntPtr NULL = new IntPtr(0);
		public const int DwordSize = 4;
		public const int WordSize	= 2;
		public const int ByteSize = 1;
		public const int WcharSize = 2;
		/// <summary>
		/// Win32 uses this as a byte count for registry value buffers and as a character count for
		/// subkey names.
		/// </summary>
		public const int MaxPath = 260;
		public const int MaxDeviceName = 6;

		[DllImport("CoreDLL.dll")] private static extern IntPtr LocalAlloc(uint uFlags, int nSize);
		[DllImport("CoreDLL.dll")] private static extern void LocalFree(IntPtr pPtr);

		/// <summary>
		/// The 8 bytes are the two dwords that MarshalStructInfoTo writes, assuming nOffset is
		/// already dword aligned.
		/// </summary>
		public static int StructInfoSize 
		{
			get	{return 8;}		//	sizeof (dwAllocated) + sizeof(dwUsed)
		}

		public static int MarshalStructInfoTo(IntPtr pPtr, int nOffset, int nAllocated, int nUsed)
		{
			nOffset = MarshalDwordTo(pPtr, nOffset, (uint) nAllocated);
			nOffset = MarshalDwordTo(pPtr, nOffset, (uint) nUsed);
			return nOffset;
		}

		/// <summary>
		/// Reads the allocated and used dwords and throws if allocated is smaller than used. The
		/// nAllocated and nUsed arguments are not read.
		/// </summary>
		public static int UnmarshalStructInfoFrom(IntPtr pPtr, int nOffset, int nAllocated, int nUsed)
		{
			uint dwAllocated = 0;
			uint dwUsed = 0;
			nOffset = UnmarshalDwordFrom(pPtr, nOffset, ref dwAllocated);
			nOffset = UnmarshalDwordFrom(pPtr, nOffset, ref dwUsed);
			if (dwAllocated < dwUsed)
				throw new WrongMarshalSizeException("Invalid StuctInfo, dwAllocated < dwUsed");
			return nOffset;
		}

		/// <summary>
		/// Writes eight words (16 bytes). The third word is always written as zero, and
		/// UnmarshalTimeStampFrom skips that word.
		/// </summary>
		public static int MarshalTimeStampTo(IntPtr pPtr, int nOffset, DateTime dt)
		{
			nOffset = MarshalWordTo(pPtr, nOffset, (ushort) dt.Year);
			nOffset = MarshalWordTo(pPtr, nOffset, (ushort) dt.Month);
			nOffset = MarshalWordTo(pPtr, nOffset, (ushort) 0);
			nOffset = MarshalWordTo(pPtr, nOffset, (ushort) dt.Day);
			nOffset = MarshalWordTo(pPtr, nOffset, (ushort) dt.Hour);
			nOffset = MarshalWordTo(pPtr, nOffset, (ushort) dt.Minute);
			nOffset	= MarshalWordTo(pPtr, nOffset, (ushort) dt.Second);
			nOffset = MarshalWordTo(pPtr, nOffset, (ushort) dt.Millisecond);
			return nOffset;
		}

		/// <summary>
		/// Mirrors MarshalTimeStampFrom's layout, stepping over the third word by adding 2. The
		/// DateTime constructor throws if the words are out of range, for example on an all-zero
		/// block where the year is 0.
		/// </summary>
		public static int UnmarshalTimeStampFrom(IntPtr pPtr, int nOffset, ref DateTime dt)
		{
			ushort year = 0;
			nOffset = UnmarshalWordFrom(pPtr, nOffset, ref year);
			ushort month = 0;
			nOffset = UnmarshalWordFrom(pPtr, nOffset, ref month);
			nOffset = nOffset + 2;
			ushort day = 0;
			nOffset = UnmarshalWordFrom(pPtr, nOffset, ref day);
			ushort h = 0;
			nOffset = UnmarshalWordFrom(pPtr, nOffset, ref h);
			ushort m = 0;
			nOffset = UnmarshalWordFrom(pPtr, nOffset, ref m);
			ushort s = 0;
			nOffset = UnmarshalWordFrom(pPtr, nOffset, ref s);
			ushort ms = 0;
			nOffset	= UnmarshalWordFrom(pPtr, nOffset, ref ms);
			dt = new DateTime(year, month, day, h, m, s, ms);
			return nOffset;
		}

		public static int MarshalByteTo(IntPtr pPtr, int nOffset, byte bValue)
		{
			System.Runtime.InteropServices.Marshal.WriteByte(pPtr, nOffset, bValue);
			return nOffset + 1;
		}

		public static int UnmarshalByteFrom(IntPtr pPtr, int nOffset, ref byte bValue)
		{
			bValue = System.Runtime.InteropServices.Marshal.ReadByte(pPtr, nOffset);
			return nOffset + 1;
		}

		/// <summary>
		/// Words are not aligned, so an odd nOffset writes to an odd address.
		/// </summary>
		public static int MarshalWordTo(IntPtr pPtr, int nOffset, ushort bValue)
		{
			System.Runtime.InteropServices.Marshal.WriteInt16(pPtr, nOffset, (short) bValue);
			return nOffset + 2;
		}

		public static int UnmarshalWordFrom(IntPtr pPtr, int nOffset, ref ushort bValue)
		{
			bValue = (ushort) System.Runtime.InteropServices.Marshal.ReadInt16(pPtr, nOffset);
			return nOffset + 2;
		}

		/// <summary>
		/// Rounds the offset up to the next multiple of 4: offset 6 gives (6+3)/4*4 = 8. The value
		/// goes to bytes 8 to 11, and 12 is returned.
		/// </summary>
		public static int MarshalDwordTo(IntPtr pPtr, int nOffset, uint uValue)
		{
			// Dword alignment
			nOffset = ((nOffset + 4 - 1) / 4) * 4;
			System.Runtime.InteropServices.Marshal.WriteInt32(pPtr, nOffset, (int) uValue);
			return nOffset + 4;
		}

		public static int UnmarshalDwordFrom(IntPtr pPtr, int nOffset, ref uint uValue)
		{
			// Dword alignment
			nOffset = ((nOffset + 4 - 1) / 4) * 4; 
			uValue = (uint) System.Runtime.InteropServices.Marshal.ReadInt32(pPtr, nOffset);
			return nOffset + 4;
		}

		public static int MarshalStringTo(IntPtr pPtr, int nOffset, string s, int nSize)
		{
			return MarshalStringTo(pPtr, nOffset, s, nSize, false);
		}

		/// <summary>
		/// nSize counts characters, not bytes. The ASCII path stores the low byte of each char,
		/// while the Unicode path stores two bytes per char. A terminator is added only if it still
		/// fits. With nSize 6 in ASCII, "ABCDE" gets a zero at byte 5 but "ABCDEF" gets none. The
		/// returned offset always moves by the full field width, whatever the string length.
		/// </summary>
		public static int MarshalStringTo(IntPtr pPtr, int nOffset, string s, int nSize, bool bAscii)
		{
			int i;
			if (bAscii)
			{
				int j = nOffset;
				for (i = 0; i < s.Length; i++)
				{
					System.Runtime.InteropServices.Marshal.WriteByte(pPtr, j, (byte)(s[i]));
					j++;
				}
				if (j - nOffset <= nSize  - 1)					// Safe Zero Termination
					System.Runtime.InteropServices.Marshal.WriteByte(pPtr, j, 0);
				return nOffset + nSize;
			}
			else
			{
				int j = nOffset;
				for (i = 0; i < s.Length; i++)
				{
					System.Runtime.InteropServices.Marshal.WriteInt16(pPtr, j, (short)(s[i]));
					j = j + 2;
				}
				if (j - nOffset <= nSize  * 2 - 2)			// Safe Zero Termination
					System.Runtime.InteropServices.Marshal.WriteInt16(pPtr, j, 0);
				return nOffset + nSize * 2;
			}
		}

		public static int UnmarshalStringFrom(IntPtr pPtr, int nOffset, ref string s, int nSize)
		{
			return UnmarshalStringFrom(pPtr, nOffset, ref s, nSize, false);
		}

		/// <summary>
		/// The ASCII path stops at the first zero byte or after nSize bytes. The Unicode path reads
		/// up to the first zero char, and there nSize only sets the returned offset.
		/// </summary>
		public static int UnmarshalStringFrom(IntPtr pPtr, int nOffset, ref string s, int nSize, bool bAscii)
		{
			if (bAscii)
			{
				IntPtr p = new IntPtr(pPtr.ToInt64() + nOffset);
				s = "";
				for (int i = 0; i < nSize; i++)
				{
					byte x = System.Runtime.InteropServices.Marshal.ReadByte(p, i);
					if (x == 0) break;
					s = s.Insert(s.Length, ((char)x).ToString());
				}
				return nOffset + nSize;
			}
			else
			{
				IntPtr p = new IntPtr(pPtr.ToInt64() + nOffset);
				s = System.Runtime.InteropServices.Marshal.PtrToStringUni(p);
				return nOffset + nSize * 2;
			}
		}

		/// <summary>
		/// The LMEM_ZEROINIT flag returns zero-filled memory. Zero-terminated strings read back
		/// from these buffers depend on that zero fill.
		/// </summary>
		public static IntPtr AllocHGlobal(int nSize)
		{
			return LocalAlloc(0x0040 /*LMEM_ZEROINIT*/, nSize);
		}

		public static void FreeHGlobal(IntPtr pPtr)
		{
			LocalFree(pPtr);
		}

	}

}
