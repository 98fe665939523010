/*
 * A property attribute that holds a read-only flag. When the attribute is absent,
 * PropertyAttribute reports the property as not read-only.
 */
using System;

namespace Symbol.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
	public class PropertyReadOnlyAttribute : System.Attribute
	{
		bool m_bReadOnly;
		
		public PropertyReadOnlyAttribute(bool b)
		{
			m_bReadOnly = b;
		}

		public bool IsReadOnly
		{
			get	{ return m_bReadOnly; }
		}
	}
}
