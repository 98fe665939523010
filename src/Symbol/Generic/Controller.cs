using System;
using Symbol.Exceptions;

namespace Symbol.Generic
{
	/// <summary>
	/// Summary description for Controller.
	/// </summary>
	public abstract class Controller : API, IDisposable
	{
		/// <summary>
		/// This is the Device handed in at construction, and it is visible to subclasses and to the
		/// assembly.
		/// </summary>
		protected internal Device m_Device;
		public Controller(Device Device) 
		{
			m_Device = Device;
		}
		
		/// <summary>
		/// Controller has no state of its own to save, so it returns null and Restore ignores
		/// whatever it is given.
		/// </summary>
		protected override Object Save (bool bRecurseIntoSubClasses)
		{
			return null;
		}

		protected override void Restore (Object SaveInfo)
		{
		}

		/// <summary>Mark this instance of Controller as disposed</summary>
		public abstract void Dispose();
	}
}
