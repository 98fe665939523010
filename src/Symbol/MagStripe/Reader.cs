/*
 * Wraps one reader device. Construction claims the device, creates its helper objects and starts a
 * pool-thread loop that turns state changes into StatusNotify events. SignalEvent queues a state
 * and wakes EventThread, which builds a MagStripeStatus and raises it; read data arrives through
 * RaiseReadEvent. Both raises queue the item first and then call handlers, through hidden Control
 * instances, on the thread that built the reader, so handlers can pull the item with
 * GetNextReaderData or GetNextStatus. Dispose signals CLOSING and waits for the loop to exit
 * before releasing the device.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using Symbol.Generic;
using Symbol.Exceptions;
using Symbol.Attributes;
using Symbol.Marshaller;

namespace Symbol.MagStripe
{
	public class Reader: API, IDisposable
	{
		internal bool						m_bAllowEvents;
		internal Control					m_ReadInvokeControl					= new Control();
		internal Control					m_StatusInvokeControl				= new Control();
		internal bool						m_bIsSimulated;
		internal bool						m_bIsEnabled;
		internal IntPtr						m_hReader							= new IntPtr(0);
		internal ArrayList					m_PendingReads						= new ArrayList();
		internal MagStripeMarshal			m_clsMarshal;
		internal Device						m_clsDevice;
		internal Info						m_clsInfo;
		internal Version					m_clsVersion;
		internal MagStripeParams			m_clsParameters;
		internal Actions					m_clsActions;
		/// <summary>
		/// Pending states for EventThread; it is synchronized and also locked in SignalEvent, so
		/// the compare and the enqueue happen as one step.
		/// </summary>
		private Queue						m_EventQ							= Queue.Synchronized( new Queue() );
		internal Queue						m_ReadEventQ;
		internal Queue						m_StatusEventQ;
		private AutoResetEvent				m_hEvent							= new AutoResetEvent( false );
		/// <summary>
		/// Starts signalled, so a wait made before EventThread runs returns at once; EventThread
		/// resets it on start and sets it on exit.
		/// </summary>
		private ManualResetEvent			m_hCloseEvent						= new ManualResetEvent( true );
		internal Thread						m_hEventThread;
		internal States						m_CurrentState;
		private bool						m_bDisposed;

		public Reader()
		{
			// Both constructors require a non-empty device list; the parameterless one opens the
			// first device.
			if( Device.AvailableDevices == null )
				throw new InvalidRequestException( "No devices available." );
			else if( Device.AvailableDevices.Length > 0 )
				InitReader( Device.AvailableDevices[0] );
			else
				throw new InvalidRequestException( "No devices available." );
		}
		public Reader( Generic.Device clsDevice )
		{
			if( Device.AvailableDevices == null )
				throw new InvalidRequestException( "No devices available." );
			else if( Device.AvailableDevices.Length > 0 )
				InitReader( (Device)clsDevice );
			else
				throw new InvalidRequestException( "No devices available." );
		}
		~Reader()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			// A second Dispose call does nothing; the invoke controls are freed only on this
			// explicit path, never from the finalizer.
			if ( m_bDisposed == false )
			{
				Dispose( true );
				m_ReadInvokeControl.Dispose();
				m_StatusInvokeControl.Dispose();
				GC.SuppressFinalize( this );
			}
		}
		
		private void Dispose( bool disposing )
		{
			try
			{
				// Any exception in the shutdown steps is swallowed, and the reader is marked
				// disposed either way.
				this.Actions.Dispose();
				m_bAllowEvents = false;
				SignalEvent( States.CLOSING );
				// Blocks until EventThread sets the close event on exit. Dispose keeps the
				// messages of its thread flowing, so that an event being delivered can finish.
				while( !m_hCloseEvent.WaitOne( 10, false ) )
					if( disposing )
						Application.DoEvents();
				// Only the explicit path clears IsOpen, which InitReader checks before another
				// Reader may open the device; the finalizer leaves it set.
				if( disposing )
				{
					m_clsDevice.IsOpen = false;
					m_clsDevice = null;
				}
			}
			catch
			{
			}
			m_bDisposed = true;
		}
		public ReaderData GetNextReaderData()
		{
			try
			{
				// Returns null when the queue is empty, since Dequeue then throws, or when the
				// item is not a ReaderData.
				return (ReaderData)this.GetNextReaderDataObject();
			}
			catch
			{
				return null;
			}
		}
		public MagStripeStatus GetNextStatus()
		{
			try
			{
				return (MagStripeStatus)GetNextStatusObject();
			}
			catch
			{
				return null;
			}
		}
		public event EventHandler ReadNotify
		{
			add
			{
				AddToEventHandler( ref m_eRead, value );
			}
			remove
			{
				RemoveFromEventHandler( ref m_eRead, value );
			}
		}
		public event EventHandler StatusNotify
		{
			add
			{
				AddToEventHandler( ref m_eStatus, value );
			}
			remove
			{
				RemoveFromEventHandler( ref m_eStatus, value );
			}
		}
		/// <summary>
		/// Adding a handler already in the list is ignored, so each appears at most once; adding
		/// null to a non-empty list removes every handler.
		/// </summary>
		internal void AddToEventHandler( ref EventHandler ehBase, EventHandler ehAdd )
		{
			if( ( ehBase == null ) && ( ehAdd == null ) )
			{
				return;
			}

			if( ( ehBase == null ) && ( ehAdd != null ) )
			{
				ehBase = ehAdd;
				return;
			}

			if( ( ehBase != null ) && ( ehAdd != null ) )
			{
				Delegate[] ehList = ehBase.GetInvocationList();
				foreach( Delegate eh in ehList )
				{
					EventHandler p = (EventHandler)eh;
					if( ehAdd == p ) return;
				}
				ehBase = (EventHandler)Delegate.Combine( ehBase, ehAdd );
				return;
			}

			if ( ( ehBase != null ) && ( ehAdd == null ) )
			{
				Delegate[] ehList = ehBase.GetInvocationList();
				foreach( Delegate eh in ehList )
				{
					EventHandler p = (EventHandler)eh;
					ehBase = (EventHandler)Delegate.Remove( ehBase, p ); 
				}
			}
		}
		/// <summary>
		/// Removes each list entry equal to ehRemove; null clears the whole list; removing from an
		/// empty list does nothing.
		/// </summary>
		internal void RemoveFromEventHandler( ref EventHandler ehBase, EventHandler ehRemove )
		{
			if( ( ehBase == null ) && ( ehRemove == null ) )
			{
				return;
			}

			if( ( ehBase == null ) && ( ehRemove != null ) )
			{
				return;
			}

			if( ( ehBase != null ) && ( ehRemove != null ) )
			{
				Delegate[] ehList = ehBase.GetInvocationList();
				foreach( Delegate eh in ehList )
				{
					EventHandler p = (EventHandler)eh;
					if( ehRemove == p )
					{
						ehBase = (EventHandler)Delegate.Remove( ehBase, p );
					}
				}
				return;
			}

			if ( ( ehBase != null ) && ( ehRemove == null ) )
			{
				Delegate[] ehList = ehBase.GetInvocationList();
				foreach( Delegate eh in ehList )
				{
					EventHandler p = (EventHandler)eh;
					ehBase = (EventHandler)Delegate.Remove( ehBase, p ); 
				}
			}
		}
		public Symbol.MagStripe.Actions Actions
		{
			get { return m_clsActions; }
		}
		public Symbol.MagStripe.Info Info
		{
			get { return m_clsInfo; }
		}
		public Version Version
		{
			get { return m_clsVersion; }
		}
		public override string Text
		{
			get { return this.ToString(); }
		}
		public override string ToString()
		{
			if( m_clsDevice != null )
			{
				return m_clsDevice.DeviceName;
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// Throws ArgumentNullException while no parameter object is attached.
		/// </summary>
		[PropertyClass(typeof(MagStripeParams),"Parameters")]
		[PropertyName("MagStripe Parameters")]
		public MagStripeParams Parameters
		{
			get {
				if (m_clsParameters == null)
				{
					throw new ArgumentNullException("Parameters", "Not enabled");
				}
				return m_clsParameters;
			}
		}
		protected override Object Save( bool bRecurseIntoSubClasses )
		{
			ArrayList al = null;

			// The saved form is a flat list of pairs: the object, then its own saved state.
			// Without recursion nothing is saved and null is returned.
			if( bRecurseIntoSubClasses )
			{
				al = new ArrayList();
				al.Add( m_clsParameters );
				al.Add( ( m_clsParameters == null ) ? null : m_clsParameters.Changes.SaveEx( bRecurseIntoSubClasses ) );
			}
			return al;
		}
		protected override void Restore( Object SaveInfo )
		{
			if( SaveInfo != null )
			{
				try
				{
					ArrayList al = (ArrayList)SaveInfo;
					int n = al.Count;
					// Only an even-length list is treated as pairs; a pair with a null member is
					// skipped, and a bad cast or a failing restore is swallowed.
					if( ( n % 2 ) == 0 )
					{
						for( int i = 0; i < n; i += 2 )
						{
							if( ( al[i] != null ) && ( al[i+1] != null ) )
							{
								API p = (API)( al[i] );
								p.Changes.Restore( al[i+1] ); 
							}
						}
					}
				}
				catch
				{
				}
			}
		}
		protected virtual void OnReadNotify( EventArgs e )
		{
			if ( m_eRead != null )
			{
				// Control.Invoke runs the handlers on the thread that created the control's handle
				// and blocks this thread until they return.
				m_ReadInvokeControl.Invoke( m_eRead, new object[] { this, e });
			}
		}
		protected virtual void OnStatusNotify ( EventArgs e )
		{
			if ( m_eStatus != null )
			{
				m_StatusInvokeControl.Invoke( m_eStatus, new object[] { this, e });
			}
		}
		internal void InitReader( Device clsDevice )
		{
			if( clsDevice.IsOpen == true )
			{
				throw new ArgumentException( "Device Open" );
			}
			m_clsDevice = clsDevice;
			m_clsDevice.IsOpen = true;
			m_clsActions = new Actions( this );
			m_clsInfo = new Info( this );
			m_clsMarshal = new MagStripeMarshal( this );
			m_ReadEventQ = new Queue();
			m_StatusEventQ = new Queue();
			if ( m_clsDevice.DeviceName == Generic.Device.SIMULATE )
			{
				m_bIsSimulated = true;
			}
			// Invoke needs the controls' handles, made here on the thread that builds the reader.
			m_ReadInvokeControl.CreateControl();
			m_StatusInvokeControl.CreateControl();
			// The loop starts before events are allowed; SignalEvent(STOPPED) then gives it its
			// first item.
			ThreadPool.QueueUserWorkItem(new WaitCallback(EventThread));
			m_bAllowEvents = true;
			SignalEvent( States.STOPPED );
		}
		internal void SignalEvent( States MagStripeState )
		{
			// A state equal to the last one signalled is dropped, so repeating a state raises no
			// status event.
			lock( m_EventQ )
			{
				if( MagStripeState != m_CurrentState )
				{
					m_CurrentState = MagStripeState;
					m_EventQ.Enqueue( MagStripeState );
					m_hEvent.Set();
				}
			}
		}
		/// <summary>
		/// The item is queued before handlers run, so a handler can take it with GetNextReaderData.
		/// Raises run one at a time, so that the clean-up below finds only the item that its own
		/// raise queued, even when a handler reads again into the same data.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
		internal void RaiseReadEvent( Object o )
		{
			lock( m_ReadEventQ )
			{
				m_ReadEventQ.Enqueue( o );
			}

			try
			{
				this.OnReadNotify( EventArgs.Empty );

				lock( m_ReadEventQ )
				{
					// The item is removed only if no handler already took it, so unread items do
					// not build up; a handler that took it leaves the queue as it found it.
					if( ( m_ReadEventQ.Count > 0 ) && ( o == m_ReadEventQ.Peek() ) )
					{
						m_ReadEventQ.Dequeue();
					}
				}
			}
			catch
			{
			}
		}
		internal Object GetNextReaderDataObject()
		{
			lock( m_ReadEventQ )
			{
				return m_ReadEventQ.Dequeue();
			}
		}
		/// <summary>
		/// Status counterpart of RaiseReadEvent: queue first, then handlers, then remove the item
		/// if it is still at the head. Unlike the read path it carries no method-level lock.
		/// </summary>
		internal void RaiseStatusEvent( Object o )
		{
			lock( m_StatusEventQ )
			{
				m_StatusEventQ.Enqueue( o );
			}

			try
			{
				this.OnStatusNotify( EventArgs.Empty );

				lock( m_StatusEventQ )
				{
					if( ( m_StatusEventQ.Count > 0 ) && ( o == m_StatusEventQ.Peek() ) )
					{
						m_StatusEventQ.Dequeue();
					}
				}
			}
			catch
			{
			}
		}
		internal Object GetNextStatusObject()
		{
			lock( m_StatusEventQ )
			{
				return m_StatusEventQ.Dequeue();
			}
		}
		internal void EventThread( Object state )
		{
			EventTypes StatusEventType = EventTypes.STATE_CHANGE;
			States StatusEvent = States.STOPPED;
			string StatusString = "State = Unknown";

			m_hCloseEvent.Reset();

			while( m_hEvent.WaitOne() )
			{
				if ( m_EventQ.Count > 0 )
				{
					StatusEvent = (States)m_EventQ.Dequeue();
				
					// CLOSING ends the loop without raising a status event.
					if ( StatusEvent == States.CLOSING )
					{
						break;
					}
					switch ( StatusEvent )
					{
						case States.STOPPED:
							StatusString = "State = Stopped";
							break;
						case States.READY:
							StatusString = "State = Ready";
							break;
						case States.IDLE:
							StatusString = "State = Idle";
							break;
						case States.CLOSING:
							StatusString = "State = Closing";
							break;
						default:
							StatusString = "State = Unkown";
							break;
					}
					// States still queued after Dispose clears m_bAllowEvents are consumed without
					// an event.
					if ( m_bAllowEvents )
					{
						RaiseStatusEvent( new MagStripeStatus( StatusEventType, StatusEvent, StatusString ) );
					}
					// An AutoResetEvent merges several Sets into one wake, so the loop takes one
					// state per wake and sets the event again while more remain.
					if ( m_EventQ.Count > 0 )
					{
						m_hEvent.Set();
					}
				}
			}			
			// Releases the wait in Dispose.
			m_hCloseEvent.Set();
		}
       	private EventHandler		m_eStatus;
       	private EventHandler		m_eRead;
	}
}
