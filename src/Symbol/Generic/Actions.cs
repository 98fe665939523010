using System;

namespace Symbol.Generic
{

	/// <summary>Actions is the base for all Generic Actions classes</summary>
	public abstract class Actions : IDisposable
	{  

		/// <summary>Enable a Reader object</summary>
		public abstract void Enable();

		/// <summary>Disable a Reader object</summary>
		public abstract void Disable();
  
		/// <summary>Flush pending read requests</summary>
		public abstract void Flush();

		/// <summary>Perfom a Read operation</summary>
		/// <param name="clsReaderData">The ReaderData object within which the decoded data will be stored</param>
		/// <exception cref="Symbol.Exceptions.InvalidUsageException">Instance of the Actions or ReaderData object has already been disposed.</exception>
		public abstract void Read(ReaderData clsReaderData);

		/// <summary>Create a new ReaderData object.</summary>
		/// <remarks>This method must be called in order to obtain a valid ReaderData object.</remarks>
		public abstract ReaderData NewReaderData ();

		/// <summary>Mark this instance of Actions s disposed</summary>
		public abstract void Dispose();
	}
}
