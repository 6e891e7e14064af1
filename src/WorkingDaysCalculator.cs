namespace GALRENO.CentralServices
{
    using System;
    using System.Data.OleDb;
    using GALRENO.UniformAppServices;
    using GALRENO.UniformAppServices.DbConnection;
    using GALRENO.DataAccess;
    using Microsoft.VisualBasic;

    /// <summary>
    /// Working-day arithmetic. Saturdays and Sundays are skipped by date arithmetic, then closure
    /// days from CNNWDATE with NWDAY = 'T' are applied.
    /// </summary>
    public class WorkingDaysCalculator
    {
        private WorkingDaysCalculator()
        {
        }

        #region publics

        /// <summary>Adds the provided number of working days to the 
        /// specified date.</summary>
        /// <param name="datFrom">Start-date</param>
        /// <param name="iInterval">Added work-days, can be
        /// either positive or negative.</param>
        /// <returns></returns>
        public static DateTime DateAddWorkingDays(DateTime datFrom, int iInterval, string strDatabaseID)
        {
            // Whole groups of five working days become seven calendar days. For example, Wednesday
            // + 7 is 1 week to the next Wednesday plus 2 days, giving Friday. Thursday + 3 lands
            // on Sunday, which moves two days on to Tuesday.
            int lWeeks; 
            int lDays;		 //Hold onto the temporary calculations.
            DateTime retval = datFrom;	//The start date + progress indicator interval.  
            DayOfWeek tmpWeekday = datFrom.DayOfWeek;
            bool bForward = (iInterval > 0);

            // Zero takes the backward branch. A weekend start then comes back as the following
            // Monday, and no closure days are looked up.
            if (iInterval > 0)
            {
                //Set the day of the week.  If the start date is a weekend, set the
                //work-day start on the Friday before.
                if (tmpWeekday == DayOfWeek.Sunday)
                {
                    retval = datFrom.AddDays(-2);
                }
                else if (tmpWeekday == DayOfWeek.Saturday)
                {
                    retval = datFrom.AddDays(-1);
                }
                

                lWeeks = iInterval / 5;			//How many weeks
                lDays = iInterval - (lWeeks * 5);	//How many remaining days
                retval = retval.AddDays(lWeeks * 7);	//Change what weekday we're on, take weekends into account.
                DateTime datTmp = retval.AddDays(lDays);
                if (datTmp.DayOfWeek == DayOfWeek.Saturday || datTmp.DayOfWeek == DayOfWeek.Sunday)
                {
                    retval = datTmp.AddDays(2);	//If the start date plus the number of remaining days is on a weekend, move two days on.
                }
                else
                {
                    retval = datTmp;
                }
            }
            else
            {
                //If negative, see if starting on a weekend.  If so, set
                //the start on the Monday after.
                iInterval += (-iInterval * 2);	//Now make it positive.
                // iInterval now holds the absolute count, so the closure check below runs for any
                // non-zero input.
                if (tmpWeekday == DayOfWeek.Sunday)
                {
                    retval = datFrom.AddDays(1);
                }
                else if (tmpWeekday == DayOfWeek.Saturday)
                {
                    retval = datFrom.AddDays(2);
                }

                lWeeks = iInterval / 5;			//How many weeks
                lDays = iInterval - (lWeeks * 5);	//How many remaining days

                retval = retval.AddDays(0 - (lWeeks * 7));	//Extrapolate the number of weekdays to an actual date.

                // If the remaining days takes us to a weekend, move two days back.
                DateTime datTmp = retval.AddDays(0 - lDays);
                if (datTmp.DayOfWeek == DayOfWeek.Saturday || datTmp.DayOfWeek == DayOfWeek.Sunday)
                {
                    retval = datTmp.AddDays(-2);
                }
                else
                {
                    retval = datTmp;
                }
            }

            // Each closure day counted between the original start and the result shifts the result
            // one working day in the direction of travel.
            if (iInterval != 0)
            {
                int iHolidayCount = bForward ? getHolidayCountFromDB(datFrom, retval, strDatabaseID) : getHolidayCountFromDB(retval, datFrom, strDatabaseID);
                //msg has days when the company is closed.

                while (iHolidayCount-- > 0)
                    if (bForward)
                        retval = retval.AddDays(retval.DayOfWeek == DayOfWeek.Friday ? 3 : 1);
                    else
                        retval = retval.AddDays(retval.DayOfWeek == DayOfWeek.Monday ? -3 : -1);
            }
            return retval;
        }

        /// <summary>
        /// Find the number of working days between two dates.
        /// </summary>
        /// <param name="datFrom"></param>
        /// <param name="datTo"></param>
        /// <returns></returns>
        public static long DateDiffWorkingDays(DateTime datFrom, DateTime datTo, string strDatabaseID)
        {
            // Returns -1 when datFrom is after datTo. Equal dates give 0 without a database
            // lookup. For example, Monday 09:00 to the following week's Wednesday 09:00 is 1 whole
            // week (5 days), plus Monday and Tuesday, giving 7.
            long lResult;
            long lCalDiff;
            DateTime datTest;
            int iCount = 0;

            //If timing from later to earlier return -1.
            if (datFrom > datTo)
            {
                return -1;	//negative time elapsed...probably a mistake.
            }

            //Calculate the interval between the two dates in weeks.
            lCalDiff = DateAndTime.DateDiff("w", datFrom, datTo, FirstDayOfWeek.Monday, FirstWeekOfYear.Jan1);

            //Build a start-date with the week readjusted to match work-weeks.
            datTest = DateAndTime.DateAdd("ww", lCalDiff, datFrom);

            //Count the remaining days between the new matching date and the target date
            //and determine how many are work-week days (i.e. that they aren't on the weekends).
            while (datTest < datTo)
            {
                // Days from the week-aligned date up to, but not including, datTo are counted when
                // they fall Monday to Friday.
                if (datTest.DayOfWeek != DayOfWeek.Saturday && datTest.DayOfWeek != DayOfWeek.Sunday)
                {
                    iCount++;
                }

                datTest = DateAndTime.DateAdd("d", 1, datTest);
            }

            //Our result is the calendar interval converted to work-weeks, plus the count of
            //remaining days that were on the work-week (not on the weekend).
            lResult = (lCalDiff * 5) + iCount;

            //Now calculate business holidays and adjust for them.
            if (lResult != 0)
            {
                // Closure days between the two dates, both ends included, are subtracted.
                long lHolidayCount;
                lHolidayCount = getHolidayCountFromDB(datFrom, datTo, strDatabaseID);
                //msg has days when the company is closed.

                lResult = lResult - lHolidayCount;
            }

            return lResult;
        }

        /// <summary>
        /// Counts the closure rows between the two dates; BETWEEN includes both ends. The count is
        /// read as decimal and rejected above int.MaxValue before the cast.
        /// </summary>
        private static int getHolidayCountFromDB(DateTime datFrom, DateTime datTo, string strDatabaseID)
        {
            //get dates in the correct format
            string strStartDateUni = SqlFormatter.DateAsOraToDateString(datFrom);
            string strEndDateUni = SqlFormatter.DateAsOraToDateString(datTo);

            //get closure days count
            String strSql = "SELECT COUNT(*) AS COUNT FROM CNNWDATE "
                + "WHERE NWDATE BETWEEN " + strStartDateUni
                + "AND " + strEndDateUni
                + "AND NWDAY = 'T'";
            OleDbConnection oconUniformDB = ConnectionFactory.CreateOledbConnection(strDatabaseID);
            OleDbDataReader idrHolidays = OleDbHelper.ExecuteReader(oconUniformDB, System.Data.CommandType.Text, strSql);
            Int32 iHolidayCount = 0;
            try
            {
                if (idrHolidays.Read())
                {
                    int iCountCol = idrHolidays.GetOrdinal("COUNT");
                    decimal dHolidayCount = idrHolidays.GetDecimal(iCountCol);
                    if (dHolidayCount > int.MaxValue)
                    {
                        throw new UniformException("Error calculating working days.  Retrieved working days exceeds maximum value of "
                                                + int.MaxValue.ToString() + ".");
                    }

                    iHolidayCount = (int)dHolidayCount;
                }
                else
                {
                    iHolidayCount = 0;
                }
            }
            finally
            {
                // The reader is closed even if reading or the range check throws.
                idrHolidays.Close();
            }

            return iHolidayCount;
        }

        #endregion publics
    }
}
