/*
 * Holds process-wide options in static state. The instance constructor does nothing, and DebugMode
 * is read and written through the class itself.
 */
namespace Symbol
{
    public class Options
    {
        /// <summary>
        /// When true, PropertyAttribute.GetIndex throws on a value that is missing from the value
        /// list instead of returning index 0.
        /// </summary>
        private static bool  m_bDebugMode = false;
        public static bool DebugMode
        {
            get
            {
                return m_bDebugMode;
            }
            set
            {
                m_bDebugMode = value;
            }
        }

        public Options()
        {
        }

    }
}
