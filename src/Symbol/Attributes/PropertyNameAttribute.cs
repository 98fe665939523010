/*
 * A property attribute that supplies a display name and an optional flag. When a second string srb
 * is given, the name is looked up through Resources.GetString(m_s, m_srb) on every read of s,
 * rather than being returned as written. IsOptional is false unless a constructor that takes the
 * bool is used.
 */
using System;

namespace Symbol.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
	public class PropertyNameAttribute : System.Attribute
	{
		string m_s;
        string m_srb;
		bool m_bOptional;
		
		public PropertyNameAttribute(string s)
		{
			m_s = s;
			m_bOptional = false;
            m_srb = null;
		}

		public PropertyNameAttribute(string s, bool b)
		{
            m_s = s;
			m_bOptional = b;
            m_srb = null;
		}

        public PropertyNameAttribute(string s,string srb)
		{
            m_s = s;
            m_srb = srb; 
			m_bOptional = false;
		}

        public PropertyNameAttribute(string s, string srb, bool b)
        {
            m_s = s;
            m_srb = srb; 
            m_bOptional = b;
        }
        /// <summary>
        /// When srb is null, the stored text is returned unchanged. Otherwise m_s and m_srb go to
        /// the lookup on each call, and the result is not cached.
        /// </summary>
        public string s
        {
            get
            {
                if (m_srb != null)
                {
                    return Resources.GetString(m_s, m_srb);
                }
                return m_s;
            }
        }

		public bool IsOptional
		{
			get	{ return m_bOptional; }
		}
	}
}
