/*
 * A property attribute that carries one help string, which is set once in the constructor and read
 * back through s.
 */
using System;

namespace Symbol.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
	public class HelpTextAttribute : System.Attribute
	{
		string m_s;
		
		public HelpTextAttribute(string s)
		{
			m_s = s;
		}

		public string s
		{
			get	{ return m_s; }
		}
	}
}
