/*
 * Gathers the attributes that describe one reflected property of an owner object, and reads or
 * writes that property's value through its PropertyInfo. The type, range and value-list attributes
 * decide how a value maps to a zero-based index: GetIndex turns the current value into an index
 * and SetIndex turns an index back into a value, so the two work as inverses. Reads swallow
 * reflection failures and fall back to 0, false or null, and they show conversion failures in a
 * message box. When a value is missing from the value list, Options.DebugMode decides whether
 * GetIndex throws or returns 0.
 */
using System;
using System.Reflection;
using System.Windows.Forms;


namespace Symbol.Attributes
{
        /// <summary>
        /// Summary description for PropertyAttribute.
        /// </summary>
        public class PropertyAttribute
        {
            internal PropertyNameAttribute m_Name;
            internal HelpTextAttribute m_Help;
            internal PropertyTypeAttribute m_Type;
            internal PropertyReadOnlyAttribute m_ReadOnly;
            /// <summary>
            /// When present, the entry's position in this array is the index that GetIndex returns
            /// and SetIndex takes, and it is checked before m_ValueRange.
            /// </summary>
            internal PropertyValueAttribute[] m_ValueList;
            /// <summary>
            /// A cache that ValueStrings fills from m_ValueList the first time it is read.
            /// </summary>
            internal string[] m_ValueStringList;
            internal PropertyRangeAttribute m_ValueRange;
            internal PropertyClassAttribute m_SubClass;
            internal PropertyInfo m_PropertyInfo;
            /// <summary>
            /// This is the object the parameterless Get and Set overloads read from and write to.
            /// </summary>
            internal API m_owner;

            /// <summary>
            /// Every attribute field starts as null, and every Is and Has property reads null as
            /// "attribute absent", so an unfilled instance reports false everywhere.
            /// </summary>
            public PropertyAttribute(API o)
            {
                m_Name = null;
                m_Help = null;
                m_Type = null;
                m_ReadOnly = null;
                m_ValueList = null;
                m_ValueStringList = null;
                m_ValueRange = null;
                m_SubClass = null;
                m_PropertyInfo = null;

                m_owner = o;
            }


            /* Properties */

            public API Owner { get { return m_owner; } }

            public PropertyInfo PropInfo
            {
                get { return m_PropertyInfo; }
            }
            public PropertyNameAttribute Name
            {
                get { return m_Name; }
            }

            public HelpTextAttribute Help
            {
                get { return m_Help; }
            }

            public PropertyTypeAttribute Type
            {
                get { return m_Type; }
            }

            public PropertyReadOnlyAttribute ReadOnly
            {
                get { return m_ReadOnly; }
            }

            public PropertyRangeAttribute ValueRange
            {
                get { return m_ValueRange; }
            }

            public PropertyClassAttribute SubClass
            {
                get { return m_SubClass; }
            }

            public PropertyValueAttribute[] ValueList
            {
                get
                {
                    return m_ValueList;
                }
            }

            public string[] ValueStrings
            {
                get
                {
                    // The array is built only once, on the first read, from each entry's s and in
                    // list order. A later change to m_ValueList does not refresh it, and it stays
                    // null when there is no value list.
                    if (HasValueList && m_ValueStringList == null)
                    {
                        m_ValueStringList = new string[ValueList.Length];
                        for (int i = 0; i < ValueList.Length; i++)
                        {
                            m_ValueStringList[i] = ValueList[i].s;
                        }
                    }


                    return m_ValueStringList;
                }
            }

            /// <summary>
            /// An enum-typed property reports true here and also from IsInt, because
            /// PropertyTypeAttribute counts enums as both.
            /// </summary>
            public bool IsUint
            {
                get
                {
                    if (m_Type == null)
                        return false;

                    return m_Type.IsUint;
                }
            }

            public bool IsInt
            {
                get
                {
                    if (m_Type == null)
                        return false;

                    return m_Type.IsInt;
                }
            }
            public bool IsEnum
            {
                get
                {
                    if (m_Type == null)
                        return false;

                    return m_Type.IsEnum;
                }
            }

            public bool IsBool
            {
                get
                {
                    if (m_Type == null)
                        return false;

                    return m_Type.IsBool;
                }
            }

            public bool IsString
            {
                get
                {
                    if (m_Type == null)
                        return false;

                    return m_Type.IsString;
                }
            }

            public bool IsReadOnly
            {
                get
                {
                    if (m_ReadOnly == null)
                        return false;

                    return m_ReadOnly.IsReadOnly;
                }
            }

            /// <summary>
            /// True for uint, int, enum, bool or string types, and false when no type attribute is
            /// attached.
            /// </summary>
            public bool IsValue
            {
                get
                {
                    if (m_Type == null)
                        return false;
                    else
                        return m_Type.IsValue;
                }
            }

            /// <summary>
            /// Only checks whether a PropertyClassAttribute is attached, and does not look at the
            /// attribute's contents.
            /// </summary>
            public bool IsClass
            {
                get
                {
                    if (m_SubClass == null)
                        return false;

                    return true;
                }
            }

            public bool HasHelp
            {
                get
                {
                    if (m_Help == null)
                        return false;

                    return true;
                }
            }

            /// <summary>
            /// Reading ValueStrings here builds and caches the string array as a side effect.
            /// </summary>
            public bool HasValueStrings
            {
                get
                {
                    if (ValueStrings == null)
                        return false;

                    return true;
                }
            }

            public bool HasValueList
            {
                get
                {
                    if (ValueList == null)
                        return false;

                    return true;
                }
            }

            /* Methods
             * 
             * Functions that allow us to read information about
             * the individual property.  They all end with one of
             * the following, where T is the type of return value
             *
             * Get<T>
             * Get<T>(API)
             * Set(T)
             * Set(T, API)
             * 
             * The form with the API is for when the owner field is null
             * 
             */


            /* Get for Value */
            public int GetIndex()
            {
                return GetIndex(m_owner);
            }

            /// <summary>
            /// Returns -1 for properties that are not int-like, such as strings. With a value list,
            /// the result is the position of the entry whose n matches the value: for entries with
            /// n 0, 2 and 5 and a value of 5, the result is 2. With a range, the result is (value -
            /// min) / inc: for min 10, inc 5 and value 25, it is 3. With neither, the raw int is
            /// the index. A bool reads as 0 or 1 through GetInt.
            /// </summary>
            public int GetIndex(API a)
            {
                int result;

                if (!IsUint && !IsBool && !IsInt)
                    return -1;

                result = GetInt(a);

                if (m_ValueList != null)
                {
                    for (int i = 0; i < m_ValueList.Length; i++)
                    {
                        if (m_ValueList[i].n == result)
                        {
                            return i;
                        }
                    }

                    // A value that matches no entry throws in debug mode, and otherwise maps to
                    // index 0, which is the first entry.
                    if (Options.DebugMode == true)
                    {
                        throw new Exceptions.DebugModeUnsupportedEnumValue("GetIndex", result);
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (m_ValueRange != null)
                {
                    // This uses integer division, so a value between two steps rounds toward zero:
                    // for min 10, inc 5 and value 27, the result is 3.
                    result = (result - m_ValueRange.min) / m_ValueRange.inc;
                }

                return result;
            }



            /* Get Value */
			[CLSCompliant(false)]
			public uint GetUint()
			{
				return GetUint(m_owner);
			}

            public int GetInt()
            {
                return GetInt(m_owner);
            }


            public bool GetBool()
            {
                return GetBool(m_owner);
            }


            public string GetString()
            {
                return GetString(m_owner);
            }

			/// <summary>
			/// Any exception from reading the property is discarded, and a null result or a failed
			/// conversion both return 0. A conversion failure also shows a message box titled
			/// "GetUint".
			/// </summary>
			[CLSCompliant(false)]
			public uint GetUint(API a)
			{
				object o = null;
				try	{ o = m_PropertyInfo.GetValue(a, null); }
				catch { }

                uint value = 0;
				if (o != null)
				{
					try	{ value = Convert.ToUInt32(o); }
					catch (Exception e) { MessageBox.Show(e.ToString(), "GetUint"); }
				}

				return value;
			}

            /// <summary>
            /// Works like GetUint but converts with Convert.ToInt32, so an enum value comes back as
            /// its underlying number and a bool comes back as 0 or 1.
            /// </summary>
            public int GetInt(API a)
            {
                object o = null;
                try { o = m_PropertyInfo.GetValue(a, null); }
                catch { }

                int value = 0;
                if (o != null)
                {
                    try { value = Convert.ToInt32(o); }
                    catch (Exception e) { MessageBox.Show(e.ToString(), "GetInt"); }
                }

                return value;
            }

            public bool GetBool(API a)
            {
                object o = null;
                bool value = false;
                try { o = m_PropertyInfo.GetValue(a, null); }
                catch { }
                if (o != null)
                {
                    // This is an unboxing cast, so any value that is not a boxed bool fails, shows
                    // a message box and leaves the result false.
                    try { value = (bool)o; }
                    catch (Exception e) { MessageBox.Show(e.ToString(), "GetBool"); }
                }

                return value;
            }

            /// <summary>
            /// Unlike the other getters, this one does not wrap the reflection read, so an
            /// exception from GetValue reaches the caller. A null property value returns null.
            /// </summary>
            public string GetString(API a)
            {
                object o = m_PropertyInfo.GetValue(a, null);

                string value = null;
                if (o != null)
                {
                    try { value = Convert.ToString(o); }
                    catch (Exception e) { MessageBox.Show(e.ToString(), "GetString"); }
                }

                return value;
            }

            /* Get subclass property */
            public API GetSubClass()
            {
                return GetSubClass(m_owner);
            }

            /// <summary>
            /// Reads the property and casts it to API. A value of another type shows a message box
            /// and returns null, and an exception from the read itself reaches the caller.
            /// </summary>
            public API GetSubClass(API a)
            {
                object o = m_PropertyInfo.GetValue(a, null);
                API value = null;

                if (o != null)
                {
                    try { value = (API)o; }
                    catch (Exception e) { MessageBox.Show(e.ToString(), "subclass"); }
                }
                return value;
            }

            /* Set Property */
            public void SetIndex(int i)
            {
                SetIndex(m_owner, i);
            }

            /// <summary>
            /// Reverses GetIndex. When a value list is present and the entry at i has a stored
            /// object, that object is written as it is, which keeps enum values typed. Otherwise
            /// the int written is i, or min + i * inc when a range is attached: for min 10, inc 5
            /// and i 3, the value written is 25.
            /// </summary>
            public void SetIndex(API a, int i)
            {
                if (!IsUint && !IsBool && !IsInt)
                    return;

                if (m_ValueList != null)
                {
                    if (m_ValueList[i].o != null)
                    {
                        SetValue(a, m_ValueList[i].o);
                        return;
                    }
                }

                int value = i;
                if (m_ValueRange != null)
                {
                    value = ValueRange.min + i * ValueRange.inc;
                }
                SetValue(a, value);
            }

            /* Set value */
            public void SetValue(object oValue)
            {
                SetValue(m_owner, oValue);
            }

            /// <summary>
            /// Writes through reflection and then reads the property once without keeping the
            /// result. Any exception from either call is caught and discarded, so the caller gets
            /// no sign that a write failed.
            /// </summary>
            public void SetValue(API a, object oValue)
            {
                try
                {
                    m_PropertyInfo.SetValue(a, oValue, null);
                    m_PropertyInfo.GetValue(a, null);
                }
                catch { }
            }

            /// <summary>
            /// A linear search on each entry's display name, which may come from a resource lookup.
            /// The first match wins, and null is returned when nothing matches.
            /// </summary>
            public static PropertyAttribute FindPropertyByString(PropertyAttribute[] list, string s)
            {
                foreach (PropertyAttribute pa in list)
                    if (pa.Name.s == s)
                        return pa;
                return null;
            }

            /// <summary>
            /// Returns the matching entry's numeric value n, not its position in the list. It
            /// returns -1 when there is no value list or no entry's string equals s.
            /// </summary>
            public int FindValueIndexByString(string s)
            {
                if (HasValueList)
                {
                    foreach (PropertyValueAttribute pv in ValueList)
                    {
                        if (pv.s == s)
                        {
                            return pv.n;
                        }
                    }
                }
                return -1;
            }
    }
}
