using System;
using System.Text;

namespace Symbol.MagStripe
{
    /// <summary>
    /// Class CreditCardReaderData
    /// </summary>
    public class CreditCardReaderData : ReaderData 
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CreditCardReaderData()
            : base()
        {
        }

        /// <summary>
		/// Constructor extended for PIN/Encryption
		/// </summary>
		/// <param name="PINRead">Display PIN Entry dialog?</param>
		/// <param name="PINEncryptionFormat">PIN Encryption Format to be used</param>
		/// <param name="PINEntryTimeout">PIN Entry timeout value</param>
        public CreditCardReaderData(bool PINRead, byte PINEncryptionFormat, int PINEntryTimeout)
            : base(PINRead, PINEncryptionFormat, PINEntryTimeout)
		{
		}

        /// <summary>
        /// These are filled as a side effect of IsValid. Each getter below reruns it, so values
        /// always reflect the current track 1.
        /// </summary>
        private string m_CardHolderName;
        private string m_CardNumber;
        private string m_ExpirationDate;


        /// <summary>
        /// Determines if the information read was valid or not.
        /// </summary>
        public bool IsValid
        {
            get
            {
                try
                {
                    if (!(Track1Decode))
                    {
                        return false;
                    }

                    // Track 1 must start with format code 'B'. An empty track throws here and
                    // yields false.
                    if (Track1Data.Substring(0, 1) != "B")
                    {
                        return false;
                    }
                    int iCaret = Track1Data.IndexOf("^", 1);
                    if (iCaret == -1)
                    {
                        return false;
                    }

                    // Example: "B1234^DOE/J^2512" gives number "1234", name "DOE/J", year 25 and
                    // month 12.
                    m_CardNumber = Track1Data.Substring(1, iCaret - 1);

                    int iNameStart = iCaret + 1;

                    iCaret = Track1Data.IndexOf("^", iNameStart);
                    if (iCaret == -1)
                    {
                        return false;
                    }

                    int iYear = 0;
                    int imonth = 0;
                    try
                    {
                        iYear = System.Convert.ToInt32(Track1Data.Substring(iCaret + 1, 2));
                        imonth = System.Convert.ToInt32(Track1Data.Substring(iCaret + 3, 2));
                    }
                    catch
                    {
                        // Missing or unparsable expiry digits make the data invalid.
                        return false;
                    }

                    // A month outside 1..12 throws here, which makes IsValid false. The expiry is
                    // the last day of the month: 25/12 gives 31 Dec 2025.
                    int iNumberOfDays = System.DateTime.DaysInMonth(iYear + 2000, imonth);

                    System.DateTime dtDate = new DateTime(iYear + 2000, imonth, iNumberOfDays);
                    // The text follows the current culture's short date pattern.
                    m_ExpirationDate = dtDate.ToShortDateString();

                    m_CardHolderName = Track1Data.Substring(iNameStart, iCaret - iNameStart);


                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// The name of the cardholder.
        /// </summary>
        public string CardHolderName
        {
            get
            {
                if (!IsValid)
                {
                    return "";
                }
                return m_CardHolderName;
            }
        }


        /// <summary>
        /// Full card number.
        /// </summary>
        public string CardNumber
        {
            get
            {
                if (!IsValid)
                {
                    return "";
                }
                return m_CardNumber;
            }
        }


        /// <summary>
        /// Full card number with all but the last four digits masked.
        /// </summary>
        public string CardNumberMasked
        {
            get
            {
                if (!IsValid)
                {
                    return "";
                }
                return Mask(m_CardNumber);
            }
        }


        /// <summary>
        /// The expiration date of the card expressed as a string in short date format.
        /// </summary>
        public string ExpirationDate
        {
            get
            {
                if (!IsValid)
                {
                    return "";
                }
                return m_ExpirationDate;
            }
        }

        /// <summary>
        /// Masks the specified number.
        /// </summary>
        /// <param name="Number">The Number to mask.</param>
        /// <returns>The masked number,</returns>
        private static string Mask(string Number)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(Number);

            // Keeps the last four characters. Example: "1234567890" becomes "XXXXXX7890"; four or
            // fewer characters are unchanged.
            for (int i = 0; i < sb.Length - 4; i++)
            {
                sb[i] = 'X';
            }

            return sb.ToString();
        }
    }



}
