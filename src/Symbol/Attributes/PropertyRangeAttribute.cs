/*
 * A property attribute that describes an integer range as min, max and step. The step defaults to
 * 1. PropertyAttribute maps a value to an index with (value - min) / inc and back with min + index
 * * inc: for min 0 and inc 10, index 4 means 40.
 */
using System;

namespace Symbol.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
	public class PropertyRangeAttribute : System.Attribute
	{
		int m_min;
		int m_max;
		int m_inc;

		public PropertyRangeAttribute(int min, int max)
		{
			m_min = min;
			m_max = max;
            m_inc = 1;
		}

		public PropertyRangeAttribute(int min, int max, int inc)
		{
            m_min = min;
            m_max = max;
            m_inc = inc;
		}

        public int min
        {
            get { return m_min; }
        }

        public int max
        {
            get { return m_max; }
        }

        public int inc
        {
            get { return m_inc; }
        }
	}
}
