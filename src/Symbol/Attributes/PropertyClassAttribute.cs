/*
 * An attribute for a class or a property that records a Type, a string and an int. The int
 * defaults to 0 when the two-argument constructor is used. PropertyAttribute treats the mere
 * presence of this attribute as marking a sub-object property.
 */
using System;

namespace Symbol.Attributes
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple=false)]
	public class PropertyClassAttribute : System.Attribute
	{
		Type m_t;
		string m_s;
		int m_i;

		public PropertyClassAttribute(Type t, string s, int i)
		{
			m_t = t;
			m_s = s;
			m_i = i;
		}

		public PropertyClassAttribute(Type t, string s)
		{
			m_t = t;
			m_s = s;
			m_i = 0;
		}

		public Type t
		{
			get	{ return m_t; }
		}

		public string s
		{
			get	{ return m_s; }
		}

		public int i
		{
			get	{ return m_i; }
		}
	}
}
