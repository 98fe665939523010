/*
 * Wraps a magnetic stripe reader as a designer component that reads cards continuously. Setting
 * EnableMagstripe to true creates the reader, from DeviceName or by default. It then copies
 * MagStripeParams into the reader's parameters, subscribes the status and read handlers, and
 * queues the first asynchronous read into the shared ReaderData. Each successful or canceled read
 * queues the next one from Reader_ReadNotify, so reading continues until EnableMagstripe is set to
 * false. Setting it false unsubscribes, flushes, disables and disposes the reader and ReaderData.
 * Results reach callers through OnRead and OnStatus.
 */
namespace MagStripe
{
	
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	






	public class MagStripe : System.ComponentModel.Component
	{
		/// <summary>
		/// This is the authoritative MagStripe object for the component.
		/// This object does all the actual work.
		/// </summary>

		public Symbol.MagStripe.Reader Reader;
	
		/// <summary>
		/// This is the configuration storage area.  The Configuration
		/// object is used to set the configuration parameters in the
		/// SDK, and holds onto the persisted values.
		/// </summary>
		private MagStripeParameters privateMagStripeParameters = new MagStripeParameters();

		public MagStripeParameters MagStripeParams
		{
			get { return this.privateMagStripeParameters; }
			set { this.privateMagStripeParameters = value; }
		}


		/// <summary>
		/// ReaderData contains all the read data.
		/// </summary>

		public Symbol.MagStripe.CreditCardReaderData ReaderData;

		/* 
		 * We need to keep these around.
		 */
		private System.EventHandler readNotifyEventHandler;
		private System.EventHandler statusNotifyEventHandler;
		Symbol.MagStripe.Device device;

		private bool myEnableMagstripe;

		/*
		 * These functions just perform small bits of initialization or
		 * resource alocation.  They're called in all meanings of the word
		 * from other functions.
		 */
		private bool Enable()
		{
			// Parameters are applied before the first read is queued so that read uses them; when
			// a reader already exists nothing is done and false is returned.
			if(true == this.InitReader()) 
			{
				SetParameters();
				StartStatus();
				StartRead();
				return true;
			}
			return false;
		}

		private bool InitReader()
		{
			if(null != Reader) 
			{
				// An existing reader is never replaced, so Enable skips parameter setup and a
				// second subscription.
				return false;
			}

			//Check with the device name is empty.
			if (DeviceName == null || DeviceName == "")
			{
				Reader = new Symbol.MagStripe.Reader();
			}
			else
			{
				// The device object is kept in a field only for a named device; with a null or
				// empty name the default reader is used.
				device = new Symbol.MagStripe.Device(DeviceName);
				Reader = new Symbol.MagStripe.Reader(device);
			}

			ReaderData = new Symbol.MagStripe.CreditCardReaderData();
			// The reader is enabled here, which opens the device unless simulating. Enable calls
			// SetParameters only after this, so the component's values are written over the
			// reader's defaults.
			Reader.Actions.Enable();

			// The handlers are kept in fields so that StopRead and StopStatus remove the same
			// delegates that were added.
			readNotifyEventHandler = new System.EventHandler(Reader_ReadNotify);
			statusNotifyEventHandler = new System.EventHandler(Reader_StatusNotify);

			return true;
		}

		private void TermReader()
		{
			if(null != Reader) 
			{
				// Handlers are removed before Flush, because the read canceled by the flush would
				// otherwise reach Reader_ReadNotify and queue a new read.
				StopRead();
				StopStatus();
				Reader.Actions.Flush();
				Reader.Actions.Disable();
				Reader.Dispose();
				Reader = null;
			}

			// ReaderData is disposed after the reader; its Dispose waits for any read thread still
			// running on it.
			if(null != ReaderData) 
			{
				ReaderData.Dispose();
				ReaderData = null;
			}
		}

		private void StartRead()
		{
			if(null != Reader && null != ReaderData) 
			{
				// The handler is attached before the read is queued so that a fast completion is
				// not missed.
				Reader.ReadNotify += readNotifyEventHandler;
				if(null != ReaderData) 
				{
					Reader.Actions.Read(ReaderData);
				}
			}
		}

		private void StopRead()
		{
			if(null != Reader) 
			{
				Reader.ReadNotify -= readNotifyEventHandler;
			}
		}

		private void StartStatus()
		{
			if(null != Reader) 
			{
				Reader.StatusNotify += statusNotifyEventHandler;
			}
		}

		private void StopStatus()
		{
			if(null != Reader) 
			{
				Reader.StatusNotify -= statusNotifyEventHandler;
			}
		}

		private void Disable()
		{
			TermReader();
		}

		private void SetParameters()
		{
			// Enum values are cast by number, so the values held in MagStripeParameters must match
			// the reader's enum numbering.
			Reader.Parameters.DecoderMode = (Symbol.MagStripe.DecoderModes) privateMagStripeParameters.DecoderMode;
			Reader.Parameters.LRCSetting = (Symbol.MagStripe.LRCSettings) privateMagStripeParameters.LRCSetting;
			Reader.Parameters.Postamble = privateMagStripeParameters.Postamble;
			Reader.Parameters.Preamble = privateMagStripeParameters.Preamble;
			Reader.Parameters.Terminator = (Symbol.MagStripe.TerminatorChars) privateMagStripeParameters.Terminator;
			Reader.Parameters.Track1Format = privateMagStripeParameters.Track1Format;
			Reader.Parameters.Track2Format = privateMagStripeParameters.Track2Format;
			Reader.Parameters.Track3Format = privateMagStripeParameters.Track3Format;
			Reader.Parameters.TrackSelection = (Symbol.MagStripe.TrackSelections) privateMagStripeParameters.TrackSelection;
			Reader.Parameters.TrackSeparator = (char) privateMagStripeParameters.TrackSeparator;
			// Each reserved character field is copied only when it is nonzero, so a zero keeps the
			// reader's current value; for example format 0 with sr_bits 3 changes only sr_bits.
			if(privateMagStripeParameters.ReservedChar1.format != 0)
				Reader.Parameters.ReservedChar1.format = (byte)privateMagStripeParameters.ReservedChar1.format; 

			if(privateMagStripeParameters.ReservedChar1.sr_ascii != 0)
				Reader.Parameters.ReservedChar1.sr_ascii = privateMagStripeParameters.ReservedChar1.sr_ascii; 

			if(privateMagStripeParameters.ReservedChar1.sr_bits != 0)
				Reader.Parameters.ReservedChar1.sr_bits = privateMagStripeParameters.ReservedChar1.sr_bits; 

			if(privateMagStripeParameters.ReservedChar2.format != 0)
				Reader.Parameters.ReservedChar2.format = (byte)privateMagStripeParameters.ReservedChar2.format; 

			if(privateMagStripeParameters.ReservedChar2.sr_ascii != 0)
				Reader.Parameters.ReservedChar2.sr_ascii = privateMagStripeParameters.ReservedChar2.sr_ascii; 

			if(privateMagStripeParameters.ReservedChar2.sr_bits != 0)
				Reader.Parameters.ReservedChar2.sr_bits = privateMagStripeParameters.ReservedChar2.sr_bits; 

			if(privateMagStripeParameters.ReservedChar3.format != 0)
				Reader.Parameters.ReservedChar3.format = (byte)privateMagStripeParameters.ReservedChar3.format; 

			if(privateMagStripeParameters.ReservedChar3.sr_ascii != 0)
				Reader.Parameters.ReservedChar3.sr_ascii = privateMagStripeParameters.ReservedChar3.sr_ascii; 

			if(privateMagStripeParameters.ReservedChar3.sr_bits != 0)
				Reader.Parameters.ReservedChar3.sr_bits = privateMagStripeParameters.ReservedChar3.sr_bits; 

			if(privateMagStripeParameters.ReservedChar4.format != 0)
				Reader.Parameters.ReservedChar4.format = (byte)privateMagStripeParameters.ReservedChar4.format; 

			if(privateMagStripeParameters.ReservedChar4.sr_ascii != 0)
				Reader.Parameters.ReservedChar4.sr_ascii = privateMagStripeParameters.ReservedChar4.sr_ascii; 

			if(privateMagStripeParameters.ReservedChar4.sr_bits != 0)
				Reader.Parameters.ReservedChar4.sr_bits = privateMagStripeParameters.ReservedChar4.sr_bits; 

			if(privateMagStripeParameters.ReservedChar5.format != 0)
				Reader.Parameters.ReservedChar5.format = (byte)privateMagStripeParameters.ReservedChar5.format; 

			if(privateMagStripeParameters.ReservedChar5.sr_ascii != 0)
				Reader.Parameters.ReservedChar5.sr_ascii = privateMagStripeParameters.ReservedChar5.sr_ascii; 

			if(privateMagStripeParameters.ReservedChar5.sr_bits != 0)
				Reader.Parameters.ReservedChar5.sr_bits = privateMagStripeParameters.ReservedChar5.sr_bits; 

			if(privateMagStripeParameters.ReservedChar6.format != 0)
				Reader.Parameters.ReservedChar6.format = (byte)privateMagStripeParameters.ReservedChar6.format; 

			if(privateMagStripeParameters.ReservedChar6.sr_ascii != 0)
				Reader.Parameters.ReservedChar6.sr_ascii = privateMagStripeParameters.ReservedChar6.sr_ascii; 

			if(privateMagStripeParameters.ReservedChar6.sr_bits != 0)
				Reader.Parameters.ReservedChar6.sr_bits = privateMagStripeParameters.ReservedChar6.sr_bits; 
		}


		///<summary>
		///Raises OnRead for successful reads and for a removed device,
		///and starts the next read after a successful or canceled read.
		///No OnRead event is fired for other read results.
		///</summary>
		private void Reader_ReadNotify(object Sender, EventArgs e)
		{
			Symbol.MagStripe.CreditCardReaderData readerdata = (Symbol.MagStripe.CreditCardReaderData)Reader.GetNextReaderData();
			if(readerdata.Result == Symbol.Results.SUCCESS)
			{
                if (null != myOnRead_Event)
				    myOnRead_Event(Sender, readerdata);
				// The next read fills the component's ReaderData field, not the readerdata just
				// passed to the handler.
				Reader.ReadNotify += readNotifyEventHandler;
				Reader.Actions.Read(ReaderData); 
			}
			else
				if(readerdata.Result == Symbol.Results.CANCELED)
			{
				// A canceled read raises no event but is restarted, which keeps reading going
				// after a cancellation.
				Reader.ReadNotify += readNotifyEventHandler;
				Reader.Actions.Read(ReaderData); 
			}
				else
			{
				    // Other results, such as a timeout, end reading without starting a new read.
				    // Of these, only a removed device is reported through OnRead.
				    if(readerdata.Result == Symbol.Results.MSR3000_ERR_DEVICEREMOVED)
				    {
				        if(null != myOnRead_Event)
					       myOnRead_Event(Sender, readerdata);
				    }
			}
		}

		private void Reader_StatusNotify(object sender, EventArgs e)
		{
			/* 
			 * Update status onscreen
			 */
			Symbol.MagStripe.MagStripeStatus thestatus = Reader.GetNextStatus();
			if(null != myOnStatus_Event)
				myOnStatus_Event(sender, thestatus);
		}

		public bool EnableMagstripe
		{
			get
			{
				return myEnableMagstripe;
			}
			set
			{
				// Setting the current value again does nothing, so Enable or Disable never runs
				// twice in a row.
				if (value!=myEnableMagstripe)
				{
					// In the designer only the flag is stored and no hardware is touched.
					if(Site != null && Site.DesignMode == true)
					{
						myEnableMagstripe = value;
						return;
					}
				
					
		
					
					try
					{
						if (value == true)
						{
							// Enable's return value is not checked, so the flag becomes true even
							// when a reader already existed.
							Enable();
						}
						else
						{
							Disable();
						}
						
						myEnableMagstripe = value;
					}
					catch(Exception e)
					{
						// If the platform library cannot be loaded, the new value is still stored.
						// Any other exception is rethrown with the flag unchanged.
						if(e.Message.StartsWith("Unable to load DLL 'CoreDLL.dll'", StringComparison.CurrentCultureIgnoreCase) == true)
						{
							myEnableMagstripe = value;
						}
						else
						{
							throw e;
						}
						
					}					
					
				}
			}
		}



		public delegate void MagstripeReadEventHandler(object sender, Symbol.MagStripe.CreditCardReaderData readerData);

        private event MagstripeReadEventHandler myOnRead_Event;

		public event MagstripeReadEventHandler OnRead
        {
            add { myOnRead_Event += value; }
            remove { myOnRead_Event -= value; }
        }


        public delegate void MagstripeStatusEventHandler(object sender, Symbol.MagStripe.MagStripeStatus magStripeStatus);

        private event MagstripeStatusEventHandler myOnStatus_Event;

		public event MagstripeStatusEventHandler OnStatus
        {
            add { myOnStatus_Event += value; }
            remove { myOnStatus_Event -= value; }
        }


        private string privateDeviceName;
        
        /// <summary>
        /// To set the Device Name
        /// </summary>
        public string DeviceName
        {
            // DeviceName is read only when InitReader creates the reader, so a change while
            // enabled takes effect after disabling and enabling again.
            get { return privateDeviceName; }
            set { privateDeviceName = value; }
        }
	}

}
