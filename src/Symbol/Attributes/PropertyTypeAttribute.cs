/*
 * A property attribute that records a property's Type and a string, and classifies the type for
 * PropertyAttribute. An enum type counts as uint and as int at the same time, which lets enum
 * properties take the integer index paths. IsValue is true for any uint, int, enum, bool or string
 * type.
 */
using System;

namespace Symbol.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
	public class PropertyTypeAttribute : System.Attribute
	{
		Type m_t;
		string m_s;

		public PropertyTypeAttribute(Type t, string s)
		{
			m_t = t;
			m_s = s;
		}

		public Type t
		{	get	{ return m_t; }	}

		public string s
		{	get	{ return m_s; }	}

		/// <summary>
		/// This reads t directly, so the type passed to the constructor must not be null.
		/// </summary>
		public bool IsEnum
		{
			get
			{
				return t.IsEnum;
			}
		}

		public bool IsUint
		{
			get
			{
				if (t.IsEnum)
					return true;

				if (t.Equals(typeof(uint)))
					return true;

				return false;
			}
		}

		public bool IsInt
		{
			get
			{
				if (t.IsEnum)
					return true;

				if (t.Equals(typeof(int)))
					return true;

				return false;
			}
		}

		public bool IsBool
		{
			get
			{
				if (t.Equals(typeof(bool)))
					return true;

				return false;
			}
		}

		public bool IsString
		{
			get
			{
				return t.Equals(typeof(string));
			}
		}

		public bool IsValue
		{
			get
			{
				return (IsUint | IsBool | IsString | IsInt);
			}
		}
	}
}
