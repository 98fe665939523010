using System;

namespace Symbol.MagStripe
{
	/// <summary>
	/// MagStripeStatus class extends from the standard EventArgs class.
	/// MagStripeStatus class provides hosting program with full information about 
	/// what caused the event, such as "Reader Configuration Changed"  
	/// or "MagStripe Event Event Occur", and at what state the 
	/// Reader was, such as "Disabled" or "Enabled". 
	/// In addition, a text string is provided by Magstripe Reader 
	/// to show details about change such as new settings, new errors, or event reason.
	/// </summary>
	public class MagStripeStatus : EventArgs
	{
		private EventTypes m_EventType;
		private States	m_MagStripeState;
		private string	m_sText;

		public MagStripeStatus(EventTypes et, States ss, string s)
		{
			m_EventType = et;
			m_MagStripeState = ss;
			m_sText = s;
		}

		public EventTypes Type {get {return m_EventType;}}
		public States State {get {return m_MagStripeState;}}
		public string	Text {get {return m_sText;}}
	}
}
