/*
 * Gives settings objects a common base: a Changes handle that forwards save and restore to the
 * subclass, and a reflected list of the public properties that carry a PropertyName attribute.
 * GetProperties walks those properties and wraps each in a PropertyAttribute together with its
 * class, help, type, read-only and value-list attributes. It caches the array for the next call
 * that passes the same optional flag. A PropertyRange yields a generated value list; failing that,
 * listed PropertyValue attributes are sorted; failing that, a bool-typed property gets the shared
 * False/True list.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using Symbol.Generic;
using Symbol.Exceptions;
using Symbol.Attributes;
using Symbol.Marshaller;

namespace Symbol
{
	public abstract class API
	{
		/// <summary>
		/// Public handle that lets callers reach the protected Save and Restore of the API it
		/// wraps; Save() always asks for recursion into subclasses.
		/// </summary>
		public class InfoChanges
		{
			private API m_a;
			public InfoChanges( API a )
			{
				m_a = a;
			}
			public Object Save()
			{
				return m_a.Save( true );
			}
			public Object SaveEx( bool bRecurseIntoSubClasses )
			{
				return m_a.Save( bRecurseIntoSubClasses );
			}
			public void Restore( Object SaveInfo )
			{
				m_a.Restore( SaveInfo );
			}
		}
		private InfoChanges m_Changes;
		public API()
		{
			m_Changes = new InfoChanges( this );
		}
		public virtual bool IsSupported
		{
			get { return true; }
		}
		public InfoChanges Changes
		{
			get { return m_Changes; }
		}
		protected abstract Object Save( bool bRecurseIntoSubClasses );
		protected abstract void Restore( Object SaveInfo );
		public abstract String Text
		{
			get;
		}

		/// <summary>
		/// Shared value list for properties whose PropertyType says bool; each such property
		/// receives this same array, so altering it alters them all.
		/// </summary>
		private static PropertyValueAttribute[] m_BoolValueList = new PropertyValueAttribute[2]
		{
			new PropertyValueAttribute( "False", false),
			new PropertyValueAttribute( "True", true),
		};

		private PropertyAttribute[] m_LastPropertyInfo;
		private bool m_bLastAllowOptional;

		public virtual PropertyAttribute[] GetProperties()
		{
			return GetProperties( false );
		}
		public virtual PropertyAttribute[] GetProperties( bool bAllowOptionalProperties )
		{
			// The cache holds results for one flag value only; a change of flag drops it and
			// rebuilds. m_bLastAllowOptional is updated only when at least one property is found.
			if( bAllowOptionalProperties != m_bLastAllowOptional )
			{
				m_LastPropertyInfo = null;
			}
			else if( m_LastPropertyInfo != null )
			{
				return m_LastPropertyInfo;
			}

			int i;
			Type t = this.GetType();
			ArrayList al = new ArrayList();
			PropertyInfo[] pi = t.GetProperties( BindingFlags.Public | BindingFlags.Instance );

			for( i = 0 ; i < pi.Length ; i++ )
			{
				PropertyNameAttribute[] pAttrs = (PropertyNameAttribute[])pi[i].GetCustomAttributes( typeof( PropertyNameAttribute ), true );

				if( pAttrs.Length > 0 )
				{
					// Optional properties are kept only when the caller asks for them, and only
					// the first PropertyName attribute is read.
					if( bAllowOptionalProperties || !pAttrs[0].IsOptional )
					{
						PropertyAttribute pa				= new PropertyAttribute( this );
						pa.m_PropertyInfo					= pi		[i];
						pa.m_Name							= pAttrs	[0];

						PropertyClassAttribute[] clsAttrs	= (PropertyClassAttribute[])		pi[i].GetCustomAttributes( typeof( PropertyClassAttribute ), true );
						if( clsAttrs.Length > 0 )
						{
							pa.m_SubClass = clsAttrs[0];
						}
						HelpTextAttribute[] htAttrs = (HelpTextAttribute[])pi[i].GetCustomAttributes( typeof( HelpTextAttribute ), true );
						if( htAttrs.Length > 0 )
						{
							pa.m_Help = htAttrs[0];
						}

						PropertyTypeAttribute[] ptAttrs		= (PropertyTypeAttribute[])		pi[i].GetCustomAttributes( typeof( PropertyTypeAttribute ), true );
						if( ptAttrs.Length > 0 )
						{
							pa.m_Type = ptAttrs[0];
						}

						PropertyReadOnlyAttribute[] proAttrs= (PropertyReadOnlyAttribute[])	pi[i].GetCustomAttributes( typeof( PropertyReadOnlyAttribute ), true );
						if( proAttrs.Length > 0 )
						{
							pa.m_ReadOnly = proAttrs[0];
						}

						PropertyRangeAttribute[] prAttrs	= (PropertyRangeAttribute[])	pi[i].GetCustomAttributes( typeof( PropertyRangeAttribute ), true );
						if( prAttrs.Length > 0 )
						{
							pa.m_ValueRange = prAttrs[0];
							int max = pa.m_ValueRange.max;
							int min = pa.m_ValueRange.min;
							int inc = pa.m_ValueRange.inc;
							// inc must be nonzero since it divides. Example: min 0, max 10, inc 3
							// gives (10-0)/3+1 = 4 values 0, 3, 6, 9, each labelled with its own
							// number; max itself appears only when the span is a multiple of inc.
							int nValues = (max-min)/inc+1;
							pa.m_ValueList = new PropertyValueAttribute[nValues];
							for( int iV = 0 ; iV < nValues ;iV++ )
							{
								pa.m_ValueList[iV] = new PropertyValueAttribute( min.ToString(),min );
								min += inc;
							}
						}
						else
						{
							PropertyValueAttribute[] pvAttrs	= (PropertyValueAttribute[])	pi[i].GetCustomAttributes( typeof( PropertyValueAttribute ), true );
							if( pvAttrs.Length > 0 )
							{
								pa.m_ValueList		= pvAttrs;
								// Sorted in place by the attribute type's own comparison; the
								// array sorted is the one GetCustomAttributes returned.
								Array.Sort( pa.m_ValueList );
							}
							else
							{
								if( ptAttrs.Length > 0 )
								{
									if( ptAttrs[0].IsBool )
									{
										pa.m_ValueList = m_BoolValueList;
									}
								}
							}
						}

						al.Add( pa );
					}
				}
			}

			if( al.Count > 0 )
			{
				// The typed array is built from the first element's runtime type; an empty result
				// leaves the cache null, so the next call scans again.
				m_LastPropertyInfo		= (PropertyAttribute[])al.ToArray( al[0].GetType() );
				m_bLastAllowOptional	= bAllowOptionalProperties;
				return m_LastPropertyInfo;
			}
			m_LastPropertyInfo = null;
			return null;
		}

		/// <summary>
		/// Returns the first PropertyClass attribute, on any public instance property of tParent,
		/// whose t equals tChild, or null when none matches.
		/// </summary>
		protected internal virtual PropertyClassAttribute GetPropertyClass( Type tParent, Type tChild )
		{
			PropertyInfo[] pi= tParent.GetProperties(BindingFlags.Public | BindingFlags.Instance);

			foreach (PropertyInfo p in pi)
			{
				PropertyClassAttribute[] pca = (PropertyClassAttribute[])p.GetCustomAttributes(typeof(PropertyClassAttribute), true);

				foreach (PropertyClassAttribute pc in pca)
				{
					if ( pc.t.Equals(tChild))
					{
						return pc;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the value of the i-th public property carrying a PropertyName attribute,
		/// counting from zero in the order GetProperties returns and including optional ones; null
		/// when i is out of range.
		/// </summary>
		private object GetObject( int i )
		{
			int j = 0;
			Type t= this.GetType();
			PropertyInfo[] pi= t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
				
			foreach(PropertyInfo p in pi)
			{
					PropertyNameAttribute[] pAttrs=
						(PropertyNameAttribute[]) p.GetCustomAttributes(typeof(PropertyNameAttribute), true);
				
					if (pAttrs.Length>0)
					{
						if( j == i ) return p.GetValue(this, null);
						j++;
					}
			}
			return null;
		}
	}
}
