namespace GALRENO.CentralServices
{
    using System;
    using System.Web;
    using Microsoft;
    using Microsoft.VisualBasic;
    using GALRENO.UniformAppServices;
    using GALRENO.UniformAppServices.DbConnection;
    using GALRENO.DataAccess;

    /// <summary>
    /// Static helpers that fill the progress fields of a request: target dates, elapsed periods and
    /// time remaining. A period string is a one-letter prefix plus a count, e.g. "H24", or a bare
    /// number meaning calendar days.
    /// </summary>
    public class ProgressCalculator
    {
        /// <summary>
        /// Interval used for elapsed time when the stored target period fails validation. "h" is
        /// the DateDiff code for hours, so elapsed time is then counted in hours.
        /// </summary>
        private const string m_scDEFAULT_INTERVALTYPE = "h";
        /// <summary>
        /// The flag is set when the time remaining is at most this fraction of the target. For
        /// example, a 24-hour target is flagged once 6 hours or fewer remain (24 * 0.25 = 6).
        /// </summary>
        private const double m_TargetResponseTimeExceededAt = 0.25;

        
        /// <summary>
        /// A struct that keeps track of 1) interval type: day, hour, minute, etc. and the value of that interval type (e.g., '24', if the interval type were 'hour')
        /// </summary>
        public struct PeriodType
        {
            public int PeriodDuration;
            /// <summary>
            /// Holds a DateAndTime interval code ("n", "h", "d", "ww", "m", "yyyy") or the special
            /// "xw" for working days, never the uppercase database prefix.
            /// </summary>
            public string IntervalType;
        }
        /// <summary>
        /// Uniform interval type characters as set in the database
        /// </summary>
        public struct UniformIntervalType
        {
            /// <summary>
            /// These uppercase prefixes are stored in the database, and GetPeriodType maps them to
            /// lowercase interval codes. Matching is case-sensitive, so "h24" is rejected.
            /// </summary>
            public const string Minute = "N";
            public const string Hour = "H";
            public const string WorkDay = "X";
            public const string CalendarDay = "D";
            public const string Week = "W";
            public const string Month = "M";
            public const string Year = "Y";
        }

        /// <summary>
        /// Only static members are used, so no instances are created.
        /// </summary>
        private ProgressCalculator()
        {
        }

        #region public static methods
        /// <summary>
        /// Find the progress indicator dates and time periods for a given request
        /// </summary>
        /// <param name="progressObj">ProgressIndicator object instance</param>
        /// <param name="bRecordIsNew">True, if progressObj is not yet committed to the database</param>
        /// <param name="strDatabaseID">Database identifier for the database which contains the progress indicator periods</param>
        public static void SetProgressValues(IHasProgressIndic progressObj, bool bRecordIsNew, string strDatabaseID)
        {
            // Response and resolve are handled independently. A target date is set only when that
            // period is valid and its received date is present; otherwise the target is set to
            // null. Elapsed periods are computed only for records already saved.
            long lngElapsed1 = 0,
                 lngElapsed2 = 0;

            bool isNullRespDate = false,
                 isNullResolDate = false;

            string	
                strIntervalType = string.Empty;

            //period types for response and resolve periods (comprised of the interval type and duration)
            ProgressCalculator.PeriodType
                targetResponsePeriod = new ProgressCalculator.PeriodType(),
                targetResolvePeriod = new ProgressCalculator.PeriodType();

            DateTime
                datRec4Response = new DateTime(),
                datRec4Resol	= new DateTime();

            bool recYieldsResponseTime = (!progressObj.ReceivedDateTimeForResponseTimeCalc.IsNull);
            bool recYieldsResolveTime = (!progressObj.ReceivedDateTimeForResolveTimeCalc.IsNull);

            //if they both come back null, we can't calculate anything.
            if (recYieldsResolveTime==false && recYieldsResponseTime==false) return;

            // At least one received date is present here. The other stays at the DateTime default
            // and is only read when its flag is true.
            if (recYieldsResolveTime == true)
                datRec4Resol = progressObj.ReceivedDateTimeForResolveTimeCalc.Value;
            if (recYieldsResponseTime == true)
                datRec4Response = progressObj.ReceivedDateTimeForResponseTimeCalc.Value;

            String strTargetResponsePeriod = progressObj.TargetResponsePeriod;
            String strTargetResolvePeriod = progressObj.TargetResolvePeriod;

            // A period that fails validation gets no target date, and its elapsed time falls back
            // to the default hour interval.
            bool bResponsePeriodInvalid = !validatePeriodVal(strTargetResponsePeriod);
            bool bResolvePeriodInvalid = !validatePeriodVal(strTargetResolvePeriod);

            //calculate target dates for response and resolve
            DateTime datProgress;
            if ( !(bResponsePeriodInvalid) && recYieldsResponseTime )
            {
                targetResponsePeriod = GetPeriodType(strTargetResponsePeriod);
                datProgress = calculateProgressDate(datRec4Response, targetResponsePeriod, strDatabaseID);

                progressObj.TargetResponseDateTime = datProgress;
            }
            else
            {
                // The empty interval is never passed on, because elapsed time is computed only
                // when the received date is present, and then a failed period uses the default
                // interval.
                targetResponsePeriod.IntervalType = String.Empty;
                progressObj.TargetResponseDateTime = NullableTypes.NullableDateTime.Null;
            }
            if ( !(bResolvePeriodInvalid) && recYieldsResolveTime )
            {
                targetResolvePeriod = GetPeriodType(strTargetResolvePeriod);
                datProgress = calculateProgressDate(datRec4Resol, targetResolvePeriod, strDatabaseID);

                progressObj.TargetResolveDateTime = datProgress;
            }
            else
            {
                progressObj.TargetResolveDateTime = NullableTypes.NullableDateTime.Null;
                targetResolvePeriod.IntervalType = String.Empty;
            }

            //calculate total elapsed time in correct interval type.
            DateTime datActual;
            // New records have no actual dates yet, so the actual periods are left unchanged.
            if (!bRecordIsNew)
            {
                isNullRespDate = progressObj.ActualResponseDateTime.IsNull;
                isNullResolDate = progressObj.ActualResolveDateTime.IsNull;

                if (!isNullRespDate && recYieldsResponseTime)
                {
                    if (bResponsePeriodInvalid)
                        strIntervalType = m_scDEFAULT_INTERVALTYPE;
                    else
                        strIntervalType = targetResponsePeriod.IntervalType;

                    datActual = progressObj.ActualResponseDateTime.Value;
                    
                    lngElapsed1 = calculateElapsedPeriod(
                                    strIntervalType,
                                    datRec4Response,
                                    datActual,
                                    strDatabaseID);
                    // Only the upper end is capped, e.g. 1,200,000 minutes is stored as 999999.
                    // Negative results, such as -1 from DateDiffWorkingDays when the actual date
                    // precedes the received date, are stored as they are.
                    if (lngElapsed1 > 999999)
                        lngElapsed1 = 999999;

                    progressObj.ActualResponsePeriod = Convert.ToDecimal(lngElapsed1);
                }
                else
                {
                    // A null actual date or null received date gives a null period rather than
                    // zero.
                    progressObj.ActualResponsePeriod = new NullableTypes.NullableDecimal();
                }

                if (!isNullResolDate && recYieldsResolveTime)
                {
                    if (bResolvePeriodInvalid)
                        strIntervalType = m_scDEFAULT_INTERVALTYPE;
                    else
                        strIntervalType = targetResolvePeriod.IntervalType;

                    datActual = progressObj.ActualResolveDateTime.Value;

                    lngElapsed2 = calculateElapsedPeriod(
                                    strIntervalType,
                                    datRec4Resol,
                                    datActual,
                                    strDatabaseID);
                    if (lngElapsed2 > 999999)
                        lngElapsed2 = 999999;

                    progressObj.ActualResolvePeriod = Convert.ToDecimal(lngElapsed2);
                }
                else
                {
                    progressObj.ActualResolvePeriod = new NullableTypes.NullableDecimal();
                }
            }
        }

        /// <summary>
        /// Calculate the time remaining until target response time.
        /// </summary>
        /// <param name="progressObj">IHasProgressIndic object instance</param>
        /// <param name="strDatabaseID">Database instance for performing working days calcs and performing database lookups.</param>
        public static void SetTimeRemaining(IHasProgressIndic progressObj, string strDatabaseID)
        {
            // Both output fields are left unchanged when the period is invalid or the received
            // date is null.
            String strResponsePeriod = progressObj.TargetResponsePeriod;

            if (!StringUtils.StringIsNullOrEmpty(strResponsePeriod))
            {
                // The value is trimmed before validation so padded values such as "H24 " still
                // parse. Null is handled by validatePeriodVal.
                strResponsePeriod = strResponsePeriod.Trim();
            }

            bool bPeriodInvalid = !validatePeriodVal(strResponsePeriod);

            if (bPeriodInvalid || progressObj.ReceivedDateTimeForResponseTimeCalc.IsNull || StringUtils.StringIsNullOrEmpty(strResponsePeriod))
                return;

            DateTime datRec = progressObj.ReceivedDateTimeForResponseTimeCalc.Value;
            bool bTimeExceeded = false;

            ProgressCalculator.PeriodType tpPeriod = GetPeriodType(strResponsePeriod);

            long lngTimeRemaining = 0;

            // calculateTimeRemaining sets the flag through the ref argument. For a negative
            // duration it returns 0 and leaves the flag false.
            lngTimeRemaining = calculateTimeRemaining(ref tpPeriod, ref bTimeExceeded, datRec, strDatabaseID);
            
            // The text is the count, a space and the unit, with "s" added for counts above 1. For
            // example, 3 gives "3 hours" and 1 gives "1 hour".
            String strTimeRemaining =
                lngTimeRemaining.ToString()
                + " "
                + formatIntervalType(tpPeriod.IntervalType);
            if (Convert.ToInt32(lngTimeRemaining) > 1)
                strTimeRemaining += "s";


            // This is a sub to calculate how many minutes remain. Not needed at this time.
            long minRemaining = calculateMinRemaining(tpPeriod.IntervalType, lngTimeRemaining);

            progressObj.TargetResponseTimeExceeded = bTimeExceeded;	//Set the Target Resp. exceeded flag
            progressObj.PeriodUntilTargetResponse = strTimeRemaining;	//Set the Time Remaining
        }

        /// <summary>
        /// Add interval to a date and return the resulting, calculated date.
        /// </summary>
        /// <param name="datStart">Starting date</param>
        /// <param name="strPeriodVal">Period value from db</param>
        /// <param name="strDatabaseID">Database id to be used for working days calculations</param>
        /// <returns></returns>
        public static DateTime AddPeriodToDate(DateTime datStart, String strPeriodVal, String strDatabaseID)
        {
            // An invalid period is logged and the start date is returned unchanged instead of
            // throwing.
            if ( !(validatePeriodVal(strPeriodVal)) )
            {
                LogService.ProcessScopedLog.Warn("ProgressCalculator.AddPeriodToDate(): The period value \"" +
                    strPeriodVal + "\" is invalid.");
                return datStart;
            }

            ProgressCalculator.PeriodType tpPeriod = GetPeriodType(strPeriodVal);

            return calculateProgressDate(datStart, tpPeriod, strDatabaseID);
        }

        /// <summary>
        /// Return a PeriodType struct (int PeriodDuration, string IntervalType) from the given Uniform formatted interval string.
        /// </summary>
        /// <param name="strPeriodVal">Uniform formatted interval string, i.e. N30, H24, X10, D30 or 30.</param>
        /// <returns></returns>
        public static ProgressCalculator.PeriodType GetPeriodType(String strPeriodVal)
        {
            // Callers should pass a value that validatePeriodVal accepts. Unknown prefixes and
            // non-numeric durations throw UniformException, and null or empty input throws from
            // Substring.
            String strPrefix;
            String strDuration;
            ProgressCalculator.PeriodType tpReturn = new ProgressCalculator.PeriodType();

            //Default is calendar days.
            if ( Information.IsNumeric(strPeriodVal) )
            {
                // A bare number means calendar days, e.g. "30" gives ("d", 30).
                tpReturn.IntervalType = "d";
                tpReturn.PeriodDuration = Convert.ToInt32(strPeriodVal);
            }
            else
            {
                strPrefix = strPeriodVal.Substring(0, 1);

                switch ( strPrefix )
                {
                    case UniformIntervalType.Minute:
                        //Minutes
                        tpReturn.IntervalType = "n";	//There is no DateDiff interval of "N", must use "n".
                        break;
                    case UniformIntervalType.Hour:
                        //Hours
                        tpReturn.IntervalType = "h";
                        break;
                    // "xw" is not a DateAndTime code. calculateProgressDate and
                    // calculateElapsedPeriod send it to WorkingDaysCalculator before any DateAdd
                    // or DateDiff call.
                    case UniformIntervalType.WorkDay:
                        //Work-day
                        tpReturn.IntervalType = "xw";	//Special denotation, works like "d"
                        break;
                    case UniformIntervalType.CalendarDay:   
                        //Calendar-day
                        tpReturn.IntervalType = "d";
                        break;
                    // Weeks are calendar weeks; date arithmetic treats Monday as the first day of
                    // the week.
                    case UniformIntervalType.Week:
                        //Calendar week.
                        tpReturn.IntervalType = "ww";
                        break;
                    case UniformIntervalType.Month:
                        tpReturn.IntervalType = "m";
                        break;
                    case UniformIntervalType.Year:
                        //Year
                        tpReturn.IntervalType = "yyyy";
                        break;
                    default:
                        throw new UniformException("Invalid UNI-form Period type character: <<" + strPrefix + ">> used for progress indicator.");
                }

                // The duration is everything after the prefix, e.g. "X10" gives ("xw", 10).
                strDuration = strPeriodVal.Substring(1);
                if (!Information.IsNumeric(strDuration))
                {
                    throw new UniformException("Invalid UNI-form Period duration string: <<" + strDuration + ">> used for progress indicator.");
                }
                tpReturn.PeriodDuration = Convert.ToInt32(strDuration);
            }

            return tpReturn;
        }
        #endregion
        #region private static methods
        /// <summary>
        /// Get the number of intervals from one date to another
        /// </summary>
        /// <param name="strIntervalType">String representing a DateAndTime.DateInterval</param>
        /// <param name="datStart">Start Date</param>
        /// <param name="datEnd">End Date</param>
        /// <returns></returns>
        private static long calculateElapsedPeriod(string strIntervalType, DateTime datStart, DateTime datEnd, string strDatabaseID)
        {
            long lResult;
            // Every code except "xw" goes straight to DateDiff. The Monday and Jan1 arguments only
            // affect week-based codes.
            if (strIntervalType != "xw")
            {
                lResult = DateAndTime.DateDiff(strIntervalType, datStart, datEnd,
                                                                  FirstDayOfWeek.Monday, FirstWeekOfYear.Jan1);
            }
            else
            {
                lResult = WorkingDaysCalculator.DateDiffWorkingDays(datStart, datEnd, strDatabaseID);
            }

            return lResult;
        }

        /// <summary>
        /// Find time remaining until target response time.
        /// </summary>
        /// <param name="responsePeriod">PeriodType for Target Response period</param>
        /// <param name="bTimeExceeded">Will be set to the state of whether target response time is exceeded.</param>
        /// <param name="datStart">Starting date.</param>
        /// <param name="strDatabaseID">Database instance for performing working days calcs and performing database lookups</param>
        /// <returns></returns>
        private static long calculateTimeRemaining(ref ProgressCalculator.PeriodType responsePeriod, ref bool bTimeExceeded, DateTime datStart, string strDatabaseID)
        {
            // A negative duration returns 0 and leaves bTimeExceeded as it was passed in.
            if (responsePeriod.PeriodDuration < 0)
            {
                return 0;
            }

            //Time remaining calcuation.
            long lResult;
            if (responsePeriod.IntervalType != "xw")
            {
                lResult = DateAndTime.DateDiff(responsePeriod.IntervalType, datStart, DateTime.Now,
                                                                  FirstDayOfWeek.Monday, FirstWeekOfYear.Jan1);
            }
            else
            {
                lResult = WorkingDaysCalculator.DateDiffWorkingDays(datStart, DateTime.Now, strDatabaseID);
            }

            //Time remaining.
            long lngTimeRemaining = responsePeriod.PeriodDuration - lResult;

            //Record in progress and nearing target response.
            bTimeExceeded = (responsePeriod.PeriodDuration * m_TargetResponseTimeExceededAt >= lngTimeRemaining);

            // This value goes negative once the target has passed. For example, with "H24"
            // received 20 hours ago, 24 - 20 = 4 remain, and since 24 * 0.25 = 6 >= 4 the flag is
            // set.
            return lngTimeRemaining;
        }

        private static long calculateMinRemaining(string strIntervalType, long lTimeRemain)
        {
            switch (strIntervalType)
            {
                case "n":	//Minutes
                    return lTimeRemain;
                case "h":	//Hours
                    return lTimeRemain * 60;
                case "xw":  //Work-days
                    return lTimeRemain * 60 * 24 * 5;
                case "d":   //Calendar-days
                    return lTimeRemain * 60 * 24;
                case "ww":  //Calendar weeks.
                    return lTimeRemain * 60 * 24 * 7;
                case "m":	//Months
                    return lTimeRemain * 60 * 24 * 7 * 30;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A negative duration ignores the received date and returns the current time. "xw" adds
        /// working days, and every other code goes to DateAdd.
        /// </summary>
        private static DateTime calculateProgressDate(DateTime datReceived, 
                                                      PeriodType period, 
                                                      string strDatabaseID)
        {
            DateTime datResult;

            if (period.PeriodDuration < 0)
            {
                datResult = System.DateTime.Now;
            }
            else if (period.IntervalType == "xw")
            {
                datResult = WorkingDaysCalculator.DateAddWorkingDays(datReceived, period.PeriodDuration, strDatabaseID);
            }
            else
            {
                // Month adds keep the day of the month where possible. For example, 31 January
                // plus "M1" gives the last day of February.
                datResult = DateAndTime.DateAdd(period.IntervalType, 
                                                         period.PeriodDuration, 
                                                         datReceived);
            }

            return datResult;
        }

        /// <summary>
        /// Check the format of the given period value.  (Base-2 in db.)
        /// </summary>
        /// <param name="strPeriodVal">Period value from the database.</param>
        /// <returns></returns>
        private static bool validatePeriodVal(String strPeriodVal)
        {
            // Accepts a bare number, or a known prefix followed by a number. This check never
            // throws, because any exception during it becomes false.
            try
            {
                // Any value containing "NULL" is treated as unset.
                if (StringUtils.StringIsNullOrEmpty(strPeriodVal) || strPeriodVal.IndexOf("NULL") >= 0)
                {
                    return false;
                }

                if (Information.IsNumeric(strPeriodVal))
                {
                    return true;
                }

                String strPrefix = strPeriodVal.Substring(0, 1);

                if (strPrefix == UniformIntervalType.Minute ||
                    strPrefix == UniformIntervalType.Hour   ||
                    strPrefix == UniformIntervalType.WorkDay ||
                    strPrefix == UniformIntervalType.CalendarDay ||
                    strPrefix == UniformIntervalType.Week ||
                    strPrefix == UniformIntervalType.Month ||
                    strPrefix == UniformIntervalType.Year)
                {
                    // A prefix with no digits fails here, e.g. "H" leaves "", which is not
                    // numeric.
                    String strDuration = strPeriodVal.Substring(1);
                    if (!Information.IsNumeric(strDuration))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Format the interval type for display as indicator.
        /// </summary>
        /// <param name="strIntervalType">Interval type (to be formatted)</param>
        /// <returns></returns>
        private static string formatIntervalType(string strIntervalType)
        {
            // Labels are singular, and SetTimeRemaining adds the "s". "yyyy" and unknown codes
            // give an empty label.
            switch (strIntervalType)
            {
                case "n":	//Minutes
                    return "min";
                case "h":	//Hours
                    return "hour";
                case "xw":  //Work days
                    return "w/day";
                case "d":   //Calendar days
                    return "day";
                case "ww":  //Calendar weeks.
                    return "week";
                case "m":	//Months
                    return "month";
                default:
                    return "";
            }
        }
        #endregion
    }
}
