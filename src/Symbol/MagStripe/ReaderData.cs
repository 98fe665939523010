namespace Symbol.MagStripe
{
	/// <summary>	/
	/// Contains data returned from a read by the Magnetic Stripe reader (MSR).
	/// </summary>	/
	public class ReaderData : Symbol.Generic.ReaderData
	{
		/// <summary>
		/// Contains the actual MSR data read.
		/// </summary>
		string m_sData = "";

		/// <summary>
		/// Set by each read to the upper-cased device name, a colon and the port name, or to
		/// "MSRSimulate:COMx" when simulating.
		/// </summary>
		string m_sSourceText = "";

		/// <summary>
		/// Holds "Read Pending", "Read Complete", "Read Canceled", "Read Timeout" or "No Data",
		/// matching the Result set on the same path.
		/// </summary>
		string m_sEventText = "";

		int m_iBufferSize;

		/// <summary>
		/// Reference to the reader which was used to acquire this data.
		/// </summary>
		Reader m_clsReader;

		/// <summary>
		/// Stamped after a card read returns, before decoding. PIN block reads and failed reads
		/// leave the previous value.
		/// </summary>
		System.DateTime m_dtTimeStamp;

		/// <summary>
		/// Indicates if track 1 contains data.
		/// </summary>
		bool m_bTrack1Decode;

		/// <summary>
		/// Indicates if track 2 contains data.
		/// </summary>
		bool m_bTrack2Decode;

		/// <summary>
		/// Indicates if track 3 contains data.
		/// </summary>
		bool m_bTrack3Decode;

		/// <summary>
		/// Contains all of the data for track 1.
		/// </summary>
		string m_sTrack1 = "";

		/// <summary>
		/// Contains all of the data for track 2.
		/// </summary>
		string m_sTrack2 = "";

		/// <summary>
		/// Contains all of the data for track 3.
		/// </summary>
		string m_sTrack3 = "";

		/// <summary>
		/// Counter used to generate simulated data.
		/// </summary>
		int m_iSimulatedData;

        /// <summary>
        /// Is the read pending?
        /// </summary>
        bool m_bReadPending;

        /// <summary>
        /// Only this many leading bytes of the 36-byte buffer filled by GetPINBlock are kept in
        /// PINEncryptedData.
        /// </summary>
        const int ENCRYPTEDBUFFER_MAXSIZE = 18;

        /// <summary>
        /// To accomplish asynchronous read, we create such a delegate.
        /// </summary>
        System.Threading.WaitCallback m_delReadThread;

		/// <summary>
		/// Indicates the result of the Read.
		/// </summary>
		Results m_Result;

		/// <summary>
		/// Indicates whether read events may still be raised for this data.
		/// </summary>
		bool m_bAllowReads;

		/// <summary>
		/// Signalled when the reader thread exits.
		/// </summary>
		System.Threading.ManualResetEvent m_hCloseThreadEvent = new System.Threading.ManualResetEvent(true);

		/// <summary>
		/// Indicates if the object has been disposed or not.
		/// </summary>
		bool m_bDisposed;

		/// <summary>
		/// PIN Read/Get dialog display indicator
		/// </summary>
		bool m_bPINRead;

		/// <summary>
		/// Encryption Format used for PIN encryption
		/// </summary>
		byte m_btPINEncryptionFormat;

		/// <summary>
		/// PIN entry WaitTimer (maximum 0xFFFF)
		/// </summary>
		private ushort m_ushPINEntryTimeout = 5000;

		/// <summary>
		/// Retains the encrypted PIN data
		/// </summary>
		byte[] m_baPINEncryptedData;

		/// <summary>
		/// Stores the PAN data required for encription
		/// </summary>
		string m_sPANData;

		/// <summary>
		/// Stores the PIN capable status.
		/// </summary>
		bool m_bPINCapable;

    /// <summary>
        /// Firmware version prefix of devices with the PIN/Encryption feature
        /// </summary>
        private const string FMVERSION_CHECK = "DCR";

		/// <summary>
		/// Constructor
		/// </summary>
		public ReaderData()
		{
			// A read buffer of 500 is the default whenever no size is passed in.
			m_iBufferSize = 500;
			m_sData = "";
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="bufferSize"></param>
		public ReaderData(int bufferSize)
		{
			m_iBufferSize = bufferSize;
			m_sData = "";
		}

		/// <summary>
        /// Constructor extended for PIN/Encryption
        /// </summary>
        /// <param name="PINRead">Display PIN Entry dialog?</param>
        /// <param name="PINEncryptionFormat">PIN Encryption Format to be used</param>
        /// <param name="PINEntryTimeout">PIN Entry timeout value</param>
        public ReaderData(bool PINRead, byte PINEncryptionFormat, int PINEntryTimeout)
        {
            m_iBufferSize = 500;
            m_sData = "";

            //Check the range of PIN Entry timeout
            if (0 > PINEntryTimeout || 0xFFFF < PINEntryTimeout)
                throw new Symbol.Exceptions.InvalidUsageException("Invalid value. Allowed range for Timeout: Minimum = 0 and Maximum = 0xFFFF"); 

            // The range check runs before anything is stored, so a rejected timeout leaves no PIN
            // settings behind. 0..0xFFFF always fits the ushort cast.
            m_bPINRead              =   PINRead;
            m_ushPINEntryTimeout     =   (ushort)PINEntryTimeout;
            m_btPINEncryptionFormat =   PINEncryptionFormat;
        }

		/// <summary>
		/// Finalizer
		/// </summary>
		~ReaderData()
		{
			// The finalizer takes the same path as Dispose: it flushes a pending read and waits
			// for the read thread.
			Dispose(false);
		}

		/// <summary>
		/// User callable Dispose sets everything to zero.
		/// </summary>
		public override void Dispose()
		{
			// Repeated Dispose calls do nothing after the first.
			if (false == m_bDisposed)
			{
				Dispose(true);
				System.GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Do all the actual disposing.
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			try
			{
				// Only a pending read needs flushing. The flush makes the blocking read return so
				// the thread can finish.
				if (m_bReadPending == true)
				{
					if (m_clsReader != null)
					{
						if (m_clsReader.Actions != null)
						{
							m_clsReader.Actions.Flush();
						}
					}
				}

				// Cleared first so a read thread that completes after this point raises no read
				// event for disposed data.
				m_bAllowReads = false;

				// The event is created signalled and reset only while ReadThread runs, so this
				// returns at once if no read is active.
				m_hCloseThreadEvent.WaitOne();
			}
			catch 
			{}

			// Set even when flushing or waiting threw, since those exceptions are swallowed above.
			m_bDisposed = true;
		}

		/// <summary>
		/// Building blocks for all other Text properties.
		/// </summary>
		public override string Text 
		{
			get
			{
				// Text is the raw, undecoded swipe string.
				return ToString();
			}
		}

		/// <summary>
		/// Source of the data.
		/// </summary>
		public override string Source 
		{
			get
			{
				return m_sSourceText;
			}
		}

		/// <summary>
		/// Date timestamp of this data.
		/// </summary>
		public override System.DateTime TimeStamp 
		{
			get
			{
				return m_dtTimeStamp;
			}
		}

		/// <summary>
		/// Status values for this data.
		/// </summary>
		public string EventStatus 
		{
			get
			{
				return m_sEventText;
			}
		}

		/// <summary>
		/// Buffer size of this read.
		/// </summary>
		public int BufferSize 
		{
			get
			{
				return m_iBufferSize;
			}
		}

		/// <summary>
		/// Track 1 data.
		/// </summary>
		public string Track1Data 
		{
			get
			{
				return m_sTrack1;
			}
		}

		/// <summary>
		/// Track 2 data.
		/// </summary>
		public string Track2Data 
		{
			get
			{
				return m_sTrack2;
			}
		}

		/// <summary>
		/// Track 3 data.
		/// </summary>
		public string Track3Data 
		{
			get
			{
				return m_sTrack3;
			}
		}

		/// <summary>
		/// Indicates if this data has track 1 data.
		/// </summary>
		public bool Track1Decode 
		{
			get
			{
				return m_bTrack1Decode;
			}
		}

		/// <summary>
		/// Indicates if this data has track 2 data.
		/// </summary>
		public bool Track2Decode 
		{
			get
			{
				return m_bTrack2Decode;
			}
		}

		/// <summary>
		/// Indicates if this data has track 3 data.
		/// </summary>
		public bool Track3Decode 
		{
			get
			{
				return m_bTrack3Decode;
			}
		}

		/// <summary>
		/// Used to check if this data is connected to a reader.
		/// </summary>
		public bool HasReader 
		{
			get
			{
				if (null == m_clsReader) 
				{
					return false;
				} 
				else 
				{
					return true;
				}
			}
		}

		/// <summary>
        /// Gets or sets a value indicating whether the PIN Entry/Getpin feature is enabled or not
        /// </summary>
        public bool PINRead
        {
            get
            {
                return m_bPINRead;
            }
            set
            {
                m_bPINRead = value;
            }
        }

        /// <summary>
        /// Gets or sets the Encryption Format-Type/Code for MSRReadEx.
        /// </summary>
        /// <remarks>Choose the value from <see cref="Symbol.MagStripe.PINEncryptionFormats">PINEncryptionFormats</see></remarks>
        public byte PINEncryptionFormat
        {
            get
            {
                return m_btPINEncryptionFormat;
            }
            set
            {
                m_btPINEncryptionFormat = value;
            }
        }

		/// <summary>
        /// Gets or sets the PIN Entry timeout
        /// </summary>
        public int PINEntryTimeout
        {
            get
            {
                // Defaults to 5000 when the PIN constructor is not used.
                return m_ushPINEntryTimeout;
            }
            set
            {
                //Check the range of PIN Entry timeout
                if (0 > value || 0xFFFF < value)
                    throw new Symbol.Exceptions.InvalidUsageException("Invalid value. Allowed range for Timeout: Minimum = 0 and Maximum = 0xFFFF");
                // Same range rule as the PIN constructor, so the ushort cast cannot truncate.
                m_ushPINEntryTimeout = (ushort)value;
            }
        }

		       /// <summary>
        /// Gets the encrypted PIN Data
        /// </summary>
        public byte[] PINEncryptedData
        {
            get
            {
                // Null until a PIN block read succeeds. Every read resets it first, so a stale
                // block is never returned.
                return m_baPINEncryptedData;
            }
        }

		 /// <summary>
        /// Gets a value indicating whether the device allows PIN/Getpin or not.
        /// </summary>
        public bool PINCapable
        {
            get
            {
                // True after a card read whose PAN parsed and whose firmware version starts with
                // FMVERSION_CHECK. Reset after each PIN block attempt.
                return m_bPINCapable;
            }
        }

		    /// <summary>
        /// To set PAN data manually (instead of taking from MSRRead()).
        /// </summary>
        /// <remarks>The data format must be in same ISO track2 format as that of the Read Data</remarks>
        public string PANData
        {
            get
            {
                // A non-null value with PINRead set makes the next read request a PIN block on
                // capable firmware. Each successful card read overwrites it.
                return m_sPANData;
            }
            set
            {
                m_sPANData = value;
            }
        }

		/// <summary>
		/// Result of read operation.
		/// </summary>
		public override Results Result 
		{
			get
			{
				return m_Result;
			}
			set
			{
				m_Result = value;
			}
		}

		/// <summary>
		/// Converts this instance to a string.
		/// </summary>
		/// <returns></returns>
		public override string ToString() 
		{
			return m_sData;
		}

		/// <summary>
		/// Starts the reader thread.  This function needs to return right away so that
		/// we can get on with our life, while reading is going on in the background.
		/// </summary>
		internal bool StartReadThread(Reader TheReader)
		{
			// Cleared before the pending check, so a refused second start still empties the text
			// of this data.
			m_sData = "";
			// Only one read per data object at a time; Actions.Read turns false into "Read already
			// pending".
			if (true == m_bReadPending) 
			{
				return false;
			}
			else
			{
				if (null == m_delReadThread) 
				{
					// Created once and reused for every later read on this object.
					m_delReadThread = new System.Threading.WaitCallback(ReadThread);
				}

				m_clsReader = TheReader;
				// Both flags are set before the work item is queued, so Dispose sees the read as
				// pending and the thread may raise its event.
				m_bAllowReads = true;
				m_bReadPending = true;

				lock (m_clsReader.m_PendingReads)
				{		
					// Registered before queuing so ReadThread's Remove always finds this entry.
					m_clsReader.m_PendingReads.Add(this);
				}

				System.Threading.ThreadPool.QueueUserWorkItem(m_delReadThread);
				return true;
			}
		}

		/// <summary>
		/// Processes one track.
		/// Track1 and track2 contain stuff wrapped in '%','?' and ';','?'
		/// respectively, while track 3 starts with ';', '%' or '+' and
		/// ends with '?'.
		/// </summary>
		/// <param name="sRawData"></param>
		private void DecodeReaderData(string sRawData)
		{
			// Example: "%B12^AB^2512?;12=25?;99?" gives track 1 "B12^AB^2512", track 2 "12=25" and
			// track 3 "99". Sentinels are dropped.
			int iStart = 0;
			int iEnd = 0;
			m_sTrack1 = m_sTrack2 = m_sTrack3 = "";

			/*
			 * Track 1 decoding.
			 */
			if (true == m_bTrack1Decode) 
			{
				iStart = sRawData.IndexOf('%');	// Find the start sentinel.
				if (-1 != iStart) 
				{
					iEnd = sRawData.IndexOf('?', iStart);
					if (-1 == iEnd) 	// '?' can be missing.
					{
						// Without '?', track 1 ends at track 2's start sentinel.
						iEnd = sRawData.IndexOf(';', iStart);
						if (-1 == iEnd) // ';' can be missing too.
						{
							// With no end marker at all, the end index falls back to the last
							// character.
							iEnd = sRawData.Length - 1;
						}
					}
					m_sTrack1 = sRawData.Substring(iStart + 1, iEnd - iStart - 1);
				}
			}

			/* 
			 * Track 2 decoding.
			 */
			if (true == m_bTrack2Decode) 
			{
				// The search starts at track 1's end. iEnd stays 0 when track 1 was skipped or
				// had no '%', so the whole string is searched.
				iStart = sRawData.IndexOf(';', iEnd);
				if (-1 != iStart) 
				{
					iEnd = sRawData.IndexOf('?', iStart);
					if (-1 == iEnd) 
					{
						iEnd = sRawData.Length - 1;
					}

					m_sTrack2 = sRawData.Substring(iStart + 1, iEnd - iStart - 1);
				}
			}

			/*			
			 * Track 3 decoding.  Track 3 is weird,
			 * it starts with either a ';','%',or '+'.
			 * This code *TRIES* to support all 3.
			 */
			if (true == m_bTrack3Decode) 
			{
				// Start sentinels are tried in the order ';', '%', '+', each from the previous
				// track's end. If none is found, Track3Data stays empty.
				iStart = sRawData.IndexOf(';', iEnd);
				if (-1 == iStart) 
				{
					iStart = sRawData.IndexOf('%', iEnd);
					if (-1 == iStart) 
					{
						iStart = sRawData.IndexOf('+', iEnd);
						if (-1 == iStart) 
						{
							return;
						}
						else
						{
							iEnd = sRawData.IndexOf('?', iStart);
							if (-1 == iEnd) 
							{
								iEnd = sRawData.Length - 1;
							}
							
							m_sTrack3 = sRawData.Substring(iStart + 1, iEnd - iStart - 1);
						}
					}
					else
					{
						iEnd = sRawData.IndexOf('?', iStart);
						if (-1 == iEnd) 
						{
							iEnd = sRawData.Length - 1;
						}
						
						m_sTrack3 = sRawData.Substring(iStart + 1, iEnd - iStart - 1);
					}
				} 
				else 
				{
					iEnd = sRawData.IndexOf('?', iStart);
					if (-1 == iEnd) 
					{
						iEnd = sRawData.Length - 1;
					}
					
					m_sTrack3 = sRawData.Substring(iStart + 1, iEnd - iStart - 1);
				}
			}
		}

        /// <summary>
        /// To retrieve the PAN data from the read MSR data.
        /// Used by the PIN/Encryption feature.
        /// </summary>
        /// <param name="sRawData"></param>
        bool RetrievePANData(string sRawData)
        {            
            // Any PAN set by the caller is replaced here, or becomes null when none parses.
            m_sPANData = null;

            int iStart = 0;
            int iEnd = 0;

            // Track 1 form first: "%B1234567890^..." gives "1234567890".
            iStart = sRawData.IndexOf("%B");
            if (-1 != iStart)
            {
                iEnd = sRawData.IndexOf('^', iStart);
                if (-1 != iEnd)
                {
                    m_sPANData = sRawData.Substring(iStart + 2, iEnd - iStart - 2);
                }
            }

            if (null == m_sPANData)
            {
                // Falls back to track 2 form: ";1234567890=..." gives "1234567890".
                iStart = sRawData.IndexOf(';');
                if (-1 != iStart)
                {
                    iEnd = sRawData.IndexOf('=', iStart);
                    if (-1 != iEnd)
                        m_sPANData = sRawData.Substring(iStart + 1, iEnd - iStart - 1);
                    else
                        return false;
                }
                else
                    return false;
            }

            // Only 2 to 19 characters are accepted. Otherwise the PAN is cleared and no PIN read
            // can follow.
            if (m_sPANData.Length < 2 || m_sPANData.Length > 19)
            {
                m_sPANData = null;
                return false;
            }

            return true;
        }


		/// <summary>
		/// This is the function that the reader thread runs.
		/// This one function is what get's the actual MSR data.
		/// </summary>
		/// <param name="state"></param>
		private void ReadThread(object state) 
		{
			uint uiError = 0;
			bool bRaise = false;

            try
            {
                // Dispose blocks on this event until the finally below sets it again.
                m_hCloseThreadEvent.Reset();

                m_clsReader.SignalEvent(States.READY);
                m_sEventText = "Read Pending";
                m_Result = Results.PENDING;

                // Cleared up front so a failed or card-only read never exposes the previous PIN
                // block.
                m_baPINEncryptedData = null;

                //Check if device is PIN Capable
                if (null != m_sPANData)
                {
                    //Check for Firmware Support
                    if (m_bPINRead)
                    {
                        // Capability is rechecked before the read only when a PAN is already known
                        // and a PIN read is wanted. Otherwise the flag from the last card read
                        // stands.
                        if (m_clsReader.Version.FWVersion.StartsWith(FMVERSION_CHECK))
                            m_bPINCapable = true;
                    }
                }

                //Normal card read unless a PIN read is requested on a PIN capable device
                if (!m_bPINCapable || (m_bPINCapable && !m_bPINRead))
                {
                    // The card read runs unless PINCapable and PINRead are both true. Hardware is
                    // used only with a reader that is not simulating.
                    if (true == this.HasReader && false == m_clsReader.Info.IsSimulating)
                    {
                        bool bContactless = false;
                        bool bManual = false;
                        bool bUnbuffered = false;

                        /*
                         * Get the data.
                         * 
                         */
                        uiError = m_clsReader.m_clsMarshal.ReadUnbuffer(ref this.m_sData);
                        m_sSourceText = m_clsReader.m_clsDevice.DeviceName.ToUpper() + ":" + m_clsReader.m_clsDevice.PortName;
                        // The decode flags filled here decide which tracks DecodeReaderData
                        // extracts.
                        m_clsReader.m_clsMarshal.GetStatus(ref bContactless, ref bManual, ref bUnbuffered, ref m_bTrack1Decode, ref m_bTrack2Decode, ref m_bTrack3Decode);
                    }
                    else
                    {
                        //Slow down simulated data.
                        System.Threading.Thread.Sleep(500);
                        m_sSourceText = "MSRSimulate:COMx";

                        //Simulate the reader data.
                        if (++m_iSimulatedData > 99)
                        {
                            // The counter runs 1..99, then wraps to 0.
                            m_iSimulatedData = 0;
                        }
                        string sData = m_iSimulatedData.ToString("00");
                        // Example: counter 7 gives "%BCard:07^Name:07^0712?", which
                        // CreditCardReaderData reads as number "Card:07", name "Name:07", expiring
                        // 31 Dec 2007.
                        m_sData = "%BCard:" + sData + "^Name:" + sData + "^" + sData + "12?";
                        m_bTrack1Decode = true;
                        m_bTrack2Decode = false;
                        m_bTrack3Decode = false;
                    }

                    m_dtTimeStamp = System.DateTime.Now;

                    // uiError stays 0 in simulation, so simulated reads always succeed.
                    if (0 == uiError)
                    {
                        DecodeReaderData(m_sData);
                        //Check for Firmware Support
                        if (RetrievePANData(m_sData))
                        {
                            // In simulation Version leaves FWVersion empty, so simulated data
                            // never makes the reader PIN capable.
                            if (m_clsReader.Version.FWVersion.StartsWith(FMVERSION_CHECK))
                                m_bPINCapable = true;
                            else
                                m_bPINCapable = false;
                        }
                        else
                            m_bPINCapable = false;

                        m_sEventText = "Read Complete";
                        m_Result = Results.SUCCESS;
                    }
                    else
                    {
                        // Any nonzero driver code from the read is reported as a cancel.
                        m_sEventText = "Read Canceled";
                        m_Result = Results.CANCELED;
                    }
                }
                else
                {
                    uint uiPINError = 0;
                    // Oversized receive buffer. Only its first ENCRYPTEDBUFFER_MAXSIZE bytes are
                    // copied out below.
                    byte[] baPINEncryptedData = new byte[36];

                    if (m_bPINRead)
                    {
                        uiPINError = m_clsReader.m_clsMarshal.GetPINBlock(m_sPANData, m_btPINEncryptionFormat, m_ushPINEntryTimeout, ref baPINEncryptedData);
                        if (uiPINError == 0)
                        {
                            m_baPINEncryptedData = new byte[ENCRYPTEDBUFFER_MAXSIZE];
                            for (int i = 0; i < ENCRYPTEDBUFFER_MAXSIZE; i++)
                                m_baPINEncryptedData[i] = baPINEncryptedData[i];
                            m_sEventText = "Read Complete";
                            m_Result = Results.SUCCESS;
                        }
                        else
                        {
                            m_sEventText = "Read Canceled";
                            m_Result = Results.CANCELED;
                        }
                    }
                    else
                    {
                        m_sEventText = "Read Canceled";
                        m_Result = Results.CANCELED;
                    }
                    // Every PIN attempt resets these, so the next read is a card read and a new
                    // PAN must come from it or be set again.
                    m_bPINCapable = false;
                    m_sPANData = null;
                }
                // Unregistered before IDLE is signalled and before the event, so Flush's pending
                // count can drop to zero.
                lock (m_clsReader.m_PendingReads)
                {		
                    m_clsReader.m_PendingReads.Remove(this);
                }
                m_clsReader.SignalEvent(States.IDLE);

                // Cleared before the event so a handler can start the next read on this same
                // object, as MagStripe does.
                m_bReadPending = false;
                bRaise = true;
            }
            catch (Symbol.Exceptions.OperationFailureException ex)
            {
                // A failed read resets the PIN state the same way a PIN attempt does.
                m_bPINCapable = false;
                m_sPANData = null;

                m_sEventText = "Read Canceled";
                m_Result = Results.CANCELED;

                lock (m_clsReader.m_PendingReads)
                {
                    m_clsReader.m_PendingReads.Remove(this);
                }

                // For a power-down the reader is disabled and re-enabled before the event is
                // raised.
                if (ex.Result == (int)Results.MSR_ERR_POWERDOWN)
                {
                    m_clsReader.Actions.Disable();
                    m_clsReader.Actions.Enable();
                }

                // Specific driver codes map to distinct results. Any other code stays CANCELED.
                if (ex.Result == (int)Results.MSR3000_ERR_DEVICEREMOVED)
                    m_Result = Results.MSR3000_ERR_DEVICEREMOVED;

                if (ex.Result == (int)Results.MSR_ERR_TIMEOUT)
                {
                    m_sEventText = "Read Timeout";
                    m_Result = Results.MSR_ERR_TIMEOUT;
                }
                if (ex.Result == (int)Results.MSR3000_ERR_NODATA)
                {
                    m_sEventText = "No Data";
                    m_Result = Results.MSR3000_ERR_NODATA;
                }

                m_bReadPending = false;
                bRaise = true;
            }
            catch (System.ObjectDisposedException)
            {
            }
            finally
            {
                // Runs on every path, including the silently caught disposal case, so Dispose's
                // WaitOne always returns. It runs before the event, so a read that the event's
                // handler starts keeps its pending flag and its close event.
                m_bReadPending = false;
                m_hCloseThreadEvent.Set();
            }
            if (true == bRaise && true == m_bAllowReads)
            {
                m_clsReader.RaiseReadEvent(this);
            }
        }

	}
}
