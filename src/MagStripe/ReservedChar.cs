/*
 * Holds the settings of one reserved character as three char fields: format, sr_ascii and sr_bits.
 * Each field keeps the default char value '\0' until a caller sets it, and none of the setters
 * checks its input.
 */
namespace MagStripe
{
    public class ReservedChar																/* Defines the reserved character parameters */
    {
        private char myFormat;
        public char format						/* format */
        {
            get { return myFormat; }
            set { myFormat = value; }
        }
        private char mySr_ascii;
        public char sr_ascii					/* ascii character */
        {
            get { return mySr_ascii; }
            set { mySr_ascii = value; }
        }
        private char mySr_bits;
        public char sr_bits						/* bits character */
        {
            get { return mySr_bits; }
            set { mySr_bits = value; }
        }
    }
}
