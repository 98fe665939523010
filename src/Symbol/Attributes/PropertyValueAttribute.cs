/*
 * One named choice for a property, and a property may carry several of these attributes. The
 * constructor keeps the original object o and also stores Convert.ToInt32(o) as n. When the
 * conversion fails, the exception is swallowed and n stays 0. CompareTo orders entries by n in
 * ascending order, so sorting a list arranges the choices by numeric value.
 */
using System;

namespace Symbol.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=true)]
	public class PropertyValueAttribute : System.Attribute, IComparable
	{
		string m_s;
        int m_n;
        object m_o; 

		public PropertyValueAttribute(string s, object o)
		{
			m_s = s;
            m_o = o;
            try
            {
                m_n = Convert.ToInt32(o);
            }
            catch { }
        }

        public string s
        {
            get { return m_s; }
        }

        public int n
        {
            get { return m_n; }
        }

        public object o
        {
            get { return m_o; }
        }

        /// <summary>
        /// Equal n values compare as 0. The argument is cast directly, so passing an object of
        /// another type throws InvalidCastException.
        /// </summary>
        public int CompareTo(object o)
        {
            PropertyValueAttribute p = (PropertyValueAttribute)o;

            if (n < p.n)
            {
                return -1;
            }
            else if (n > p.n)
            {
                return 1;
            }
            return 0;
        }
	}
}
