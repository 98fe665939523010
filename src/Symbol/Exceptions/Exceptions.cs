using System;

namespace Symbol.Exceptions
{

	/// <summary>The specified functionality is not valid for this decoder</summary>
	public class UnimplementedFunctionException : Exception
	{
		/// <summary>Exception constructor</summary>
		/// <param name="sMessage">The message string</param>
		public UnimplementedFunctionException(string sMessage) : base(sMessage) {  }        
	}

	/// <summary>The Marshaller returned a marshal size that is invalid for this decoder</summary>
	public class WrongMarshalSizeException : Exception
	{
		/// <summary>Exception constructor</summary>
		/// <param name="sMessage">The message string</param>
		public WrongMarshalSizeException(string sMessage)  : base(sMessage) {  }
	}

	/// <summary>A problem other than invalid usage occured during this operation.</summary>
	/// Possible causes: OS internal errors or installation problem.
	public class OperationFailureException : Exception
	{  
		/// <summary>
		/// The failure code is kept as an int so the Results overload and the raw-int overload both
		/// store into one field.
		/// </summary>
		private int m_nResults;

		/// <summary>Exception constructor</summary>
		/// <param name="sMessage">The message string</param>
		/// <param name="resResults">Results member of this namespace</param>
		public OperationFailureException(string sMessage, Results resResults) : base(sMessage) 
		{ 
			// The enum is cast to its integer value, so Result gives the same number either
			// overload would give for that code.
			m_nResults = (int)resResults;
		}

		/// <summary>Exception constructor</summary>
		/// <param name="sMessage">The message string</param>
		/// <param name="nResults">An Int value</param>
		public OperationFailureException(string sMessage, int nResults) : base(sMessage) 
		{ 
			m_nResults = nResults;
		}

		/// <summary>Get the result code indicating the type of failure</summary>
		public int Result
		{
			get 
			{ 
				return m_nResults; 
			}
		}	}

	/// <summary>An operation was performed that is not valid</summary>
	public class InvalidUsageException : Exception
	{
		/// <summary>Exception constructor</summary>
		public InvalidUsageException() {}
		/// <summary>Exception constructor</summary>
		/// <param name="sMessage">Message string describing the exception</param>
		public InvalidUsageException(string sMessage) : base(sMessage) {}
	}

	/// <summary>Object type specified by an Indexer is not valid in this context</summary>
	public class InvalidDataTypeException : InvalidUsageException
	{
		/// <summary>Exception constructor</summary>
		public InvalidDataTypeException() {}
		/// <summary>Exception constructor</summary>
		/// <param name="sMessage">Message string describing the exception</param>
		public InvalidDataTypeException(string sMessage) : base(sMessage) {}
	}

	/// <summary>Request is invalid for this Reader</summary>
	public class InvalidRequestException : InvalidUsageException
	{
		/// <summary>Exception constructor</summary>
		public InvalidRequestException() {}
		/// <summary>Exception constructor</summary>
		/// <param name="sMessage">Message string describing the exception</param>
		public InvalidRequestException(string sMessage) : base(sMessage) {}
	};

	/// <summary>Indexer value is invalid for this storage type</summary>
	public class InvalidIndexerException : InvalidUsageException
	{
		/// <summary>Exception constructor</summary>
		public InvalidIndexerException() {}
		/// <summary>Exception constructor</summary>
		/// <param name="sMessage">Message string describing the exception</param>
		public InvalidIndexerException(string sMessage) : base(sMessage) {}
	}

	/// <summary>A generic debug mode exception.</summary>
	public class DebugModeException : Exception
	{
		/// <summary>
		/// This stores the error code passed to the constructor, and DebugResult returns it
		/// unchanged.
		/// </summary>
		private int m_nDebugResult;

		/// <summary>DebugModeException constructor</summary>
		/// <param name="sMessage">Message string describing the exception</param>
		/// <param name="debugInfo">Integer containing the specific debug mode error code</param>
		public DebugModeException(string sMessage, int debugInfo) : base(sMessage) 
		{
			m_nDebugResult = debugInfo;
		}

		/// <summary>The specific debug mode error code associated with this exception</summary>
		public int DebugResult
		{
			get { return m_nDebugResult; }
		}
	}

	/// <summary>Exception Indicating that debug mode does not support the requested enumerator value.</summary>
	public class DebugModeUnsupportedEnumValue : DebugModeException
	{
		/// <summary>DebugModeException constructor</summary>
		/// <param name="sMessage">Message string describing the exception</param>
		/// <param name="debugInfo">Integer containing the specific debug mode error code</param>
		public DebugModeUnsupportedEnumValue (string sMessage, int debugInfo) : base(sMessage, debugInfo){}             
	}
}
