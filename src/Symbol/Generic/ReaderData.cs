using System;

namespace Symbol.Generic
{

	/// <summary>Contains the data after decoding for a read operation</summary>
	public abstract class ReaderData : IDisposable 
	{
		/// <summary>The result of the decode</summary>
		/// <returns>The results of the decode: SUCCESS or GEN_E_FAIL</returns>
		/// The developer sets result to Results.SUCCESS or Results.GEN_E_FAIL when 
		/// error condition exists during a decode.  If OpResult = Results.GEN_E_FAIL
		/// and exception will be thrown in the calling assembly.
		public abstract Results Result { get; set; }


		/// <summary>Decoded string</summary>
		public abstract string Text  { get; }

		/// <summary>Optional decoded text</summary>
		public abstract string Source  { get; }

		/// <summary>ReaderData time stamp</summary>
		public abstract DateTime TimeStamp  { get; }  

		/// <summary>Mark this instance of ReaderData as disposed</summary>
		public abstract void Dispose();
	};
}				
