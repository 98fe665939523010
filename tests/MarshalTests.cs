/*
 * Checks SymbolMarshal's write and read helpers on a 256-byte block that each test instance
 * allocates in a field initializer and frees in Dispose. Every helper returns the offset just past
 * what it handled, which is what the asserts compare.
 */
using System;
using System.Runtime.InteropServices;
using Symbol.Marshaller;
using Xunit;

namespace MagStripeTests
{
	/// <summary>
	/// SymbolMarshal and the marshal objects, on memory from SymbolMarshal.AllocHGlobal.
	/// </summary>
	public class MarshalTests : IDisposable
	{
		IntPtr m_p = SymbolMarshal.AllocHGlobal(256);

		public void Dispose()
		{
			SymbolMarshal.FreeHGlobal(m_p);
		}

		[Fact]
		public void TimeStampRoundTrips()
		{
			DateTime dt = new DateTime(2025, 12, 31, 23, 59, 58, 123);
			DateTime back = DateTime.MinValue;
			// The time stamp takes 16 bytes, so writing at 0 returns 16.
			Assert.Equal(16, SymbolMarshal.MarshalTimeStampTo(m_p, 0, dt));
			Assert.Equal(16, SymbolMarshal.UnmarshalTimeStampFrom(m_p, 0, ref back));
			Assert.Equal(dt, back);
		}

		[Fact]
		public void StringsRoundTrip()
		{
			string s = null;
			// The size counts characters; in Unicode 10 characters take 20 bytes.
			Assert.Equal(20, SymbolMarshal.MarshalStringTo(m_p, 0, "Unicode", 10));
			Assert.Equal(20, SymbolMarshal.UnmarshalStringFrom(m_p, 0, ref s, 10));
			Assert.Equal("Unicode", s);

			// A string of exactly nSize characters leaves the byte after its slot alone.
			Marshal.WriteByte(m_p, 105, 0x7F);
			Assert.Equal(105, SymbolMarshal.MarshalStringTo(m_p, 100, "ASCII", 5, true));
			Assert.Equal(0x7F, Marshal.ReadByte(m_p, 105));
			Assert.Equal(105, SymbolMarshal.UnmarshalStringFrom(m_p, 100, ref s, 5, true));
			Assert.Equal("ASCII", s);
			// A shorter string still consumes its full slot: 120 plus 11 gives 131.
			SymbolMarshal.MarshalStringTo(m_p, 120, "AB", 11, true);
			Assert.Equal(131, SymbolMarshal.UnmarshalStringFrom(m_p, 120, ref s, 11, true));
			Assert.Equal("AB", s);
		}

		[Fact]
		public void StructInfoWithAllocatedBelowUsedThrows()
		{
			// 16 then 8 is accepted, while 4 then 8 fails when read back; the header itself takes
			// 8 bytes.
			Assert.Equal(8, SymbolMarshal.MarshalStructInfoTo(m_p, 0, 16, 8));
			Assert.Equal(8, SymbolMarshal.UnmarshalStructInfoFrom(m_p, 0, 0, 0));
			SymbolMarshal.MarshalStructInfoTo(m_p, 0, 4, 8);
			Assert.Throws<Symbol.Exceptions.WrongMarshalSizeException>(() => SymbolMarshal.UnmarshalStructInfoFrom(m_p, 0, 0, 0));
		}

		[Fact]
		public void DwordIsAlignedToFour()
		{
			uint u = 0;
			// Offset 1 is raised to 4 before the write, so the value lands at 4 and the next
			// offset is 8; reading from 3 rounds up the same way.
			Assert.Equal(8, SymbolMarshal.MarshalDwordTo(m_p, 1, 0x12345678));
			Assert.Equal(0x12345678, Marshal.ReadInt32(m_p, 4));
			Assert.Equal(8, SymbolMarshal.UnmarshalDwordFrom(m_p, 3, ref u));
			Assert.Equal(0x12345678u, u);
		}

		[Fact]
		public void MarshalObjectsWriteAndReadBack()
		{
			Assert.Equal(1, new UintObject(300, 1).MarshalTo(m_p, 0));
			// A one-byte UintObject keeps only the low byte: 300 is 0x12C, leaving 0x2C, which is
			// 44.
			Assert.Equal(44, Marshal.ReadByte(m_p, 0));
			Assert.Equal(7, new GapObject(6).MarshalTo(m_p, 1));
			Assert.Throws<Symbol.Exceptions.WrongMarshalSizeException>(() => new UintObject(1, 3));

			FloatObject f = new FloatObject();
			// The float is not aligned: four bytes from offset 1 end at 5.
			Assert.Equal(5, new FloatObject(3.25f).MarshalTo(m_p, 1));
			Assert.Equal(5, f.UnmarshalFrom(m_p, 1));
			Assert.Equal(3.25f, f.f);
		}
	}
}
