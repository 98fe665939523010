/*
 * Exposes read-only status of a Reader for property inspection, reading the reader's internal
 * fields on each access rather than caching them.
 */
using System;
using Symbol.Generic;

namespace Symbol.MagStripe
{
	public class Info
	{
		/// <summary>
		/// Set once by the constructor; every property dereferences it.
		/// </summary>
		private Reader m_clsReader;

		public Info(Reader clsReader)
		{
			m_clsReader = clsReader;
		}

		/// <summary>
		/// These attributes publish the property's name, its type, and the value mapping True=1,
		/// False=0.
		/// </summary>
		[Symbol.Attributes.PropertyName ("IsEnabled") ]
		[Symbol.Attributes.PropertyType (typeof(bool), "bool") ]
		[Symbol.Attributes.PropertyValue ("True",1) ]
		[Symbol.Attributes.PropertyValue ("False",0) ]

		public bool IsEnabled 
		{
			get 
			{ 
				return(m_clsReader.m_bIsEnabled);
			}
		}

		[Symbol.Attributes.PropertyName ("IsSimulating") ]
		[Symbol.Attributes.PropertyType (typeof(bool), "bool") ]
		[Symbol.Attributes.PropertyValue ("True",1) ]
		[Symbol.Attributes.PropertyValue ("False",0)]

		public bool IsSimulating 
		{
			get 
			{
				return(m_clsReader.m_bIsSimulated);
			}
		}


		[Symbol.Attributes.PropertyName ("PendingReads") ]
		[Symbol.Attributes.PropertyType (typeof(uint), "uint") ]

		public int PendingReads 
		{
			get 
			{
				// Gives the size of the reader's pending-read collection at the moment of the
				// call.
				return (m_clsReader.m_PendingReads.Count);
			}
		}
	}
}
