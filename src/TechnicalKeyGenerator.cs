using System;
using System.Runtime.CompilerServices;
using GALRENO.Persistence;
using GALRENO.UniformAppServices;
using GALRENO.DataAccess;

using GALRENO.CentralServices.SC;

namespace GALRENO.CentralServices
{
    /// <summary>
    /// Summary description for TechnicalKeyGenerator.
    /// </summary>
    public class TechnicalKeyGenerator
    {
        #region Class Static Fields

        /// <summary>
        /// Shared by both overloads in the process. Holds the seconds part and suffix counter of
        /// the last key so that keys made within the same second differ, whoever makes them.
        /// </summary>
        private static string m_strLastKeyValSeconds = null;
        private static int m_iLastKeyValCounter = 0;

        #endregion Internal Static Fields


        #region Constructors

        /// <summary>
        /// Private constructor used to prevent created of an instance.
        /// </summary>
        private TechnicalKeyGenerator()
        {
        }

        #endregion Constructors


        #region Public Methods

        /// <summary>
        /// Generates a new UNI-form technical key value.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string GenerateTechnicalKeyValue(SC.UniformUser user, PersistenceSession session)
        {
            if (user == null)
            {
                throw new UniformException("Cannot generate technical key as a null UniformUser was passed.");
            }

            SC.SiteInfo currentSiteInfo = SC.SiteInfoCache.GetCurrentContextSiteInfo(session);
            if (currentSiteInfo == null)
            {
                throw new UniformException("Cannot generate technical key as no information about the "
                                            + "current UNI-form Site exists in the SiteInfoCache.");
            }

            // get the user number
            int iUserNum = (int)user.UserNum;
            // get the site id
            string strSiteId = currentSiteInfo.SiteID;

            // we will loop until we get a valid key
            string strValidKey;  
            string strStem;
            string strSecondsSinceEpochBase36;
            
            // convert the user number of this user to base 36
            // pad it out to three spaces with 0's if required
            string strUserNumBase36 = ConvertIntToBase36(iUserNum);
            // Zeros are put on the left, e.g. user number 5 gives "005". Numbers needing
            // more than three base-36 digits make the key longer.
            if (strUserNumBase36.Length < 3)
            {
                strUserNumBase36 = strUserNumBase36.PadLeft(3, '0');
            }

            int i;
            do
            {
                // The suffix counter starts again on every pass of the outer loop.
                i = 0;
                
                // convert the current time (UTC) to seconds since January 1st 1970
                long lngUnixTime = GetUnixTime();

                // convert unix time value to string and convert to base 36
                strSecondsSinceEpochBase36 = ConvertLongToBase36(lngUnixTime);
               
                // Key Stem consists of:    secondsSinceEpochBase36 + siteid + usernum
                // remember the two I digits are handled inside the loop 
                strStem = strSecondsSinceEpochBase36 + strSiteId + strUserNumBase36;
                
                // add an "00" to the "stem" umber to get a valid key number
                strValidKey = strStem + "00";    

                string strConvertedInt = null;
                // inside this loop we keep increasing the i counter until we need a new time stamp
                // and hence a new key
                while ( i <= m_iLastKeyValCounter ) 
                {
                
                    // if It is not the same as the last time we generated a key we need a new time stamp
                    if (strSecondsSinceEpochBase36 != m_strLastKeyValSeconds)
                    {
                    // exit the while loop as the i counter is not important
                    break;
                    }
                    else
                    {
                    // Suffixes run from 00 to RR (0 to 999). At 1000 the outer loop reads the
                    // clock again and keeps spinning until the second changes.
                    if(i>999)
                    {
                    break;
                    }
                        // increase our base 10 i counter
                        i++;
                
                        // convert it to base 36 and append it to our current stem
                        string strConverted = ConvertIntToBase36(i);
                        // Two base-36 digits, e.g. i=1 gives "01" and i=36 gives "10".
                        strConvertedInt = strConverted.PadLeft(2,'0');
                        strValidKey = strStem + strConvertedInt;
				
                    }
                }
            } 
                while (i==1000);
            // Recorded only after the key is chosen, so the next call continues from this suffix.
            m_strLastKeyValSeconds = strSecondsSinceEpochBase36;
            m_iLastKeyValCounter = i;
            LogService.ProcessScopedLog.Debug("New Technical Key generated: \"" + strValidKey + "\".");
            return strValidKey;

        }

        /// <summary>
        /// Generates a new UNI-form technical key value for a user.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string GenerateTechnicalKeyValue(int userNumber, string siteId)
        {
            // Same algorithm as the user/session overload, with the site and user passed in. It
            // shares the same static last-key state.
            int iUserNum = userNumber;
            string strSiteId = siteId;
         
            // we will loop until we get a valid key
            string strValidKey;  
            string strStem;
            string strSecondsSinceEpochBase36;
            
            // convert the user number of this user to base 36
            // pad it out to three spaces with 0's if required
            string strUserNumBase36 = ConvertIntToBase36(iUserNum);
            if (strUserNumBase36.Length < 3)
            {
                strUserNumBase36 = strUserNumBase36.PadLeft(3, '0');
            }

            int i;
            do
            {
                i = 0;

                // convert the current time (UTC) to seconds since January 1st 1970
                long lngUnixTime = GetUnixTime();

                // convert unix time value to string and convert to base 36
                strSecondsSinceEpochBase36 = ConvertLongToBase36(lngUnixTime);
               
                // Key Stem consists of:    secondsSinceEpochBase36 + siteid + usernum
                // remember the two I digits are handled inside the loop 
                strStem = strSecondsSinceEpochBase36 + strSiteId + strUserNumBase36;
                
                // add an "00" to the "stem" umber to get a valid key number
                strValidKey = strStem + "00";    

                string strConvertedInt = null;
                // inside this loop we keep increasing the i counter until we need a new time stamp
                // and hence a new key
                while ( i <= m_iLastKeyValCounter ) 
                {
                
                    // if It is not the same as the last time we generated a key we need a new time stamp
                    if (strSecondsSinceEpochBase36 != m_strLastKeyValSeconds)
                    {
                    // exit the while loop as the i counter is not important
                    break;
                    }
                    else
                    {
                    if(i>999)
                    {
                    break;
                    }
                        // increase our base 10 i counter
                        i++;
                
                        // convert it to base 36 and append it to our current stem
                        string strConverted = ConvertIntToBase36(i);
                        strConvertedInt = strConverted.PadLeft(2,'0');
                        strValidKey = strStem + strConvertedInt;
				
                    }
                }
            } 
                while (i==1000);
            m_strLastKeyValSeconds = strSecondsSinceEpochBase36;
            m_iLastKeyValCounter = i;
            LogService.ProcessScopedLog.Debug("New Technical Key generated: \"" + strValidKey + "\".");
            return strValidKey;

        }


        #endregion Public Methods


        #region Private Methods

        /// <summary>
        /// Gets the current unix time (number of seconds since 01/01/1970).
        /// </summary>
        /// <returns></returns>
        private static long GetUnixTime()
        {
            // DateTime ticks at 1970-01-01 UTC. There are 10,000,000 ticks per second, and integer
            // division truncates to whole seconds, which is what makes the stem change once per
            // second.
            long lngEpoch = 621355968000000000; //ticks at 01/01/1970
            long lngUnixTime = (DateTime.UtcNow.Ticks-lngEpoch)/10000000;

            return lngUnixTime;
        }

        /// <summary>
        /// Converts an integer value into a base 36 string value (uppercase).
        /// </summary>
        /// <param name="iValue"></param>
        /// <returns></returns>
        private static string ConvertIntToBase36(int iValue)
        {
            // Zero and negative values convert to an empty string.
            return NumericBaseConverter.ConvertFromTen(iValue, 36).ToUpper();
        }

        /// <summary>
        /// Converts a long value into a base 36 string value (uppercase).
        /// </summary>
        /// <param name="lngValue"></param>
        /// <returns></returns>
        private static string ConvertLongToBase36(long lngValue)
        {
            return NumericBaseConverter.ConvertFromTen(lngValue, 36).ToUpper();
        }

        #endregion Private Methods
    }


    /// <summary>
    /// Numeric Base Conversion Utilities class.
    /// </summary>
    class NumericBaseConverter
    {
        /// <summary>
        /// Gets the derived Base36 char used to build an output key from the supplied integer value.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private static char intValueOf(int x) 
        {
            // 0-9 map to digits and 10 and above to lowercase letters. Negative digits fall back
            // to '0'.
            if (x >= 0 && x <= 9) 
            {
                return (char) ((int) '0' + x);
            } 
            else if (x >= 10) 
            {
                return (char) ((int) 'a' + (x-10));
            }
            return '0';
        }
        
        /**
         * Converts a decimal number from base 10 to an arbitrary base.  It will
         * use numbers and lowercase letters for the digits.
         * Note that you can convert floats, but you will not get any significant
         * level of precision.
         * @param num one ten based number.
         * @param toBase the base that you want <em>num</em> to be in.
         * @return a number <em>num</em> in base <em>base</em> notation.
         */
        public static String ConvertFromTen(double num, int toBase) {
            
            String retval = "";
            // Emits digits from the highest power down to 36^0, then fractional digits while any
            // remainder is left. For num <= 0 the loop never runs and "" is returned.
            for (int z=findLargest(num, toBase); num > 0.0000000001 || z >= 0; z--) {
                // Stops a non-terminating fraction once more than 20 characters have been
                // produced.
                if (retval.Length > 20) {
                    num = 0;
                }
                if (z == -1) {
                    retval += ".";
                }
            
                // Example: 100 in base 36 gives '2' (2*36=72, remainder 28), then 's' for 28, so
                // "2s".
                retval += "" + intValueOf(findNumLargest(num, toBase, z));    
                num -= (System.Math.Pow(toBase, z)) * findNumLargest(num, toBase, z);
            }
            return retval;
        }
    
        static int findLargest(double num, int toBase) {
            int i = 0;
            while (System.Math.Pow(toBase, i) <= num) {
                i++;
            }
            // The exponent of the highest power not above num. It is -1 when num is below 1.
            return i-1; //i counts up, ans we need to go down a bit.
        }
    
        static int findNumLargest(double num, int toBase, int t) {
            int i = 1;
            while (i * (System.Math.Pow(toBase, t)) <= num) {
                i++;
            }
            // How many times toBase^t fits into num, i.e. the digit at position t.
            return i-1; //i counts up, ans we need to go down a bit.
        }
    }
}
