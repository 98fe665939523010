using Symbol;
using System;
using Symbol.Marshaller;

namespace Symbol.MagStripe
{
	/// <summary>
	/// Enable, Disable, Read and Flush for one Reader. Enable must come before Read.
	/// </summary>
	public class Actions : Symbol.Generic.Actions 
	{
		/// <summary>
		/// We cannot read or enable without a reader object.
		/// </summary>
		Reader m_clsReader;

        bool m_bDisposed;

		/// <summary>
		/// Initializes a new instance of the Actions class.
		/// </summary>
		/// <param name="clsReader">The associated reader for this action.</param>
		internal Actions(Reader clsReader)
		{
			m_clsReader = clsReader;
		}

		/// <summary>
		/// Finalizes an instance of the Actions class.
		/// </summary>
		~Actions()
		{
			try 
			{
				// Exceptions are swallowed, since the finalizer runs on the finalizer thread.
				Disable();
			} 
			catch 
			{}
		}

		/// <summary>
		/// Do whatever needs to be done when anyone calls Dispose on this
		/// object.
		/// </summary>
		public override void Dispose()
		{
			if(false == m_bDisposed)
			{
				try 
				{
					Disable();
				} 
				catch 
				{}

				System.GC.SuppressFinalize(this);
				m_bDisposed = true;
			}
		}

		/* 
		 * Alocates PocketPC resources, etc in preparation for reading a card.
		 */
		public override void Enable()
		{
			// Does nothing if the reader is already enabled.
			if(false == m_clsReader.m_bIsEnabled) 
			{
				bool oldWaitCursor = Win32.WaitCursor;
				Win32.WaitCursor = true;
				try 
				{
					// The native port is opened only with real hardware. Simulation skips all
					// native calls.
					if(false == m_clsReader.Info.IsSimulating) 
					{
						m_clsReader.m_clsMarshal.Open(m_clsReader.m_clsDevice.DeviceName, 
							m_clsReader.m_clsDevice.PortName);
					}

					m_clsReader.m_bIsEnabled = true;
					m_clsReader.m_clsParameters = new MagStripeParams(m_clsReader);
					m_clsReader.m_clsVersion = new Version(m_clsReader);
					// These defaults are applied on every Enable. MagStripe applies its own
					// parameters afterwards, so its settings win.
					m_clsReader.m_clsParameters.BufferMode = BufferModes.UNBUFFERED_MODE;
					m_clsReader.m_clsParameters.TrackSelection = TrackSelections.ANY_TRACK;

					/*
					 * Signal the stopped event.
					 */
					m_clsReader.SignalEvent(States.IDLE);
				} 
				finally 
				{
					Win32.WaitCursor = oldWaitCursor;
				}
			}
		}

		/*
		 * Tosses away all you preparation.
		 * Make sure to Flush() first.
		 */
		public override void Disable()
		{
			if(true == m_clsReader.m_bIsEnabled) 
			{
				bool oldWaitCursor = Win32.WaitCursor;
				Win32.WaitCursor = true;
				try 
				{
					/*
					 * Flush out any current srtuff.
					 */
					Flush();

					if(false == m_clsReader.Info.IsSimulating && m_clsReader.Info.IsEnabled) 
					{
						m_clsReader.m_clsMarshal.Close();
					}

					m_clsReader.m_bIsEnabled = false;
                    m_clsReader.m_clsParameters = null;
				} 
				finally 
				{
					Win32.WaitCursor = oldWaitCursor;
				}
			}

			/*
			 * Signal the stopped event.
			 */
			m_clsReader.SignalEvent(States.STOPPED);
		}

		public override void Read(Symbol.Generic.ReaderData clsReaderData)
		{
			if(false == m_clsReader.m_bIsEnabled) 
			{
				throw new Symbol.Exceptions.InvalidUsageException(
					"The reader not enabled, Call Enable() first.");
			}

			// The reader's parameters are pushed to the device before every read.
			m_clsReader.m_clsParameters.SetParameters();
            
            if(((ReaderData)clsReaderData).StartReadThread(m_clsReader) == false)
                throw new Symbol.Exceptions.InvalidRequestException("Read already pending");
                
		}

		public override void Flush()
		{
			bool oldWaitCursor = Win32.WaitCursor;
			Win32.WaitCursor = true;
			try 
			{

				// Nothing to cancel when no read is pending.
				if(0 == m_clsReader.Info.PendingReads)
				{
					Win32.WaitCursor = oldWaitCursor;
					return;
				}

				if(false == m_clsReader.Info.IsSimulating) 
				{
					// The native flush makes blocked reads return. The loop then spins until every
					// read thread has removed itself from the pending list.
					m_clsReader.m_clsMarshal.Flush();
				}
                while (m_clsReader.Info.PendingReads > 0)
                    System.Threading.Thread.Sleep(1);
			} 
			finally 
			{
				Win32.WaitCursor = oldWaitCursor;
			}
		}

        /// <summary>
        /// This is currently here for tools to make tool
        /// writing easier since they need to (1) create the object
        /// and then (2) extract the type of the object, so we just pass
        /// back the right type of ReaderData.
        /// </summary>
        /// <returns></returns>
        public override Symbol.Generic.ReaderData NewReaderData()
        {
            // Same 500 buffer size as the parameterless ReaderData constructor.
            return new ReaderData(500);
        }


		/// <summary>
		/// Retrieves the MSR settings
		/// </summary>
		internal AccessMagStripeSetting GetParameters()
		{
			AccessMagStripeSetting accessSetting = new AccessMagStripeSetting();

			// In simulation the returned settings keep their defaults.
			if(false == m_clsReader.Info.IsSimulating) 
			{
				m_clsReader.m_clsMarshal.GetSetting(accessSetting);
			} 

			return accessSetting;
		}
		
		/// <summary>
		/// Sets the MSR Parameters
		/// </summary>
		/// <param name="MagStripeSetting"></param>
		internal void SetParameters(AccessMagStripeSetting MagStripeSetting)
		{
			if(false == m_clsReader.Info.IsSimulating) 
			{
				m_clsReader.m_clsMarshal.SendSetting(MagStripeSetting);
			} 
		}


	}
}
