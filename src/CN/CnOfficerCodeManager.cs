/*
 * Looks up officers and team memberships through a persistence session and validates officer codes
 * against them. Every code is escaped and wrapped in apostrophes before it becomes a predicate
 * value. An empty officer code is treated as nothing to check, so the validators return quietly
 * and the getters return null. The two validators signal failure with
 * InvalidCnOfficerCodeValueException, which CnOfficerBelongsToOfficerTeam turns into a bool.
 */
using System;
using GALRENO.Persistence;
using GALRENO.UniformAppServices;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;
using NullableTypes;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Central Data handling for CnOfficer
	/// </summary>
	public class CnOfficerCodeManager
	{
        /// <summary>
        /// Stored by the public constructor. GetCnOfficerInspectionCost takes its own session
        /// argument instead.
        /// </summary>
        private PersistenceSession session;
        
        /// <summary>
        /// Private, so an instance can only be created with a session.
        /// </summary>
        private CnOfficerCodeManager()
        {
        }

        public CnOfficerCodeManager(PersistenceSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Passes only when a CnTeamOfficerLink row matches both TEAMCODE and OFFCODE. An empty
        /// team code with a non-empty officer code throws ArgumentException.
        /// </summary>
        public static void ValidateCnOfficerCodeValueByTeamCode(PersistenceSession session, string strTeamCode, string strOfficerCode)
        {
            if (StringUtils.StringIsNullOrEmpty(strOfficerCode))
                return;

            if (StringUtils.StringIsNullOrEmpty(strTeamCode))
                throw new ArgumentException("Team Code cannot be a null or empty string.", "strTeamCode");

            string strTeamCodeTmp = SqlFormatter.EscapeApostrophes(strTeamCode);
            strTeamCodeTmp = SqlFormatter.WrapStringWithApostrophes(strTeamCodeTmp);

            string strOfficerCodeTmp = SqlFormatter.EscapeApostrophes(strOfficerCode);
            strOfficerCodeTmp = SqlFormatter.WrapStringWithApostrophes(strOfficerCodeTmp);
        
            Expression expClause = new Expression();
            expClause.AppendBasicPredicate("TEAMCODE", "=", strTeamCodeTmp);

            Expression expOfficerClause= new Expression();
            expOfficerClause.AppendBasicPredicate("OFFCODE", "=", strOfficerCodeTmp);
            expClause.AppendANDExpression(expOfficerClause);

            Type myOfficerType = typeof(CnTeamOfficerLink);
            SelectStatement myselect = SelectStatementBuilder.BuildStatement(myOfficerType, expClause);
            CnTeamOfficerLink officer = (CnTeamOfficerLink)session.RetrieveObject(myselect, myOfficerType);

            if(officer == null)
                throw new InvalidCnOfficerCodeValueException(strOfficerCode, strTeamCode, "The officer code does not exist in the specified team.");
        }

        /// <summary>
        /// An empty officer code returns true because the validator returns without checking. Only
        /// InvalidCnOfficerCodeValueException is caught, so the ArgumentException for an empty team
        /// code reaches the caller.
        /// </summary>
        public static bool CnOfficerBelongsToOfficerTeam(PersistenceSession session, string strTeamCode, string strOfficerCode)
        {
            bool blnResult;

            try
            {
                CnOfficerCodeManager.ValidateCnOfficerCodeValueByTeamCode(session, strTeamCode, strOfficerCode);
                blnResult = true;
            }
            catch (InvalidCnOfficerCodeValueException)
            {
                blnResult = false;
            }

            return blnResult;
        }

        /// <summary>
        /// Checks that the officer exists at all, with no team involved. An empty code returns
        /// without querying.
        /// </summary>
        public static void ValidateCnOfficerCodeValue(PersistenceSession session, string strOfficerCode)
        {
            if (StringUtils.StringIsNullOrEmpty(strOfficerCode))
                return;

            string strTempOfficerCode = SqlFormatter.EscapeApostrophes(strOfficerCode);
            strTempOfficerCode = SqlFormatter.WrapStringWithApostrophes(strTempOfficerCode);
        
            Type myOfficerType = typeof(CnOfficer);
            SelectStatement myselect = SelectStatementBuilder.BuildStatementWithNewBasicPredicate(myOfficerType, "OFFCODE", "=", strTempOfficerCode);
            CnOfficer officer = (CnOfficer)session.RetrieveObject(myselect, myOfficerType);

            if(officer == null)
                throw new InvalidCnOfficerCodeValueException(strOfficerCode, "The specified officer code \"" + strOfficerCode + "\" does not exist.");
        }

        /// <summary>
        /// Returns null both for an empty code and for a code with no matching row.
        /// </summary>
        public static CnOfficer GetCnOfficerByOfficerCode(PersistenceSession session, string strOfficerCode)
        {
            CnOfficer officer = null;

            if (!StringUtils.StringIsNullOrEmpty(strOfficerCode))
            {
                string strTempOfficerCode = SqlFormatter.EscapeApostrophes(strOfficerCode);
                strTempOfficerCode = SqlFormatter.WrapStringWithApostrophes(strTempOfficerCode);
        
                Expression expClause = new Expression();
                expClause.AppendBasicPredicate("OFFCODE", "=", strTempOfficerCode);

                Type myOfficerType = typeof(CnOfficer);
                SelectStatement myselect = SelectStatementBuilder.BuildStatement(myOfficerType, expClause);
                officer = (CnOfficer)session.RetrieveObject(myselect, myOfficerType);
            }

            return officer;
        }

        /// <summary>
        /// Returns null for an empty team code, and an empty array when the team has no matching
        /// officers.
        /// </summary>
        public static CnOfficer[] GetCnOfficersByTeamCode(PersistenceSession session, string teamCode)
        {
            CnOfficer[] officers = null;

           if (!StringUtils.StringIsNullOrEmpty(teamCode))
            {
                string strTempTeamCode = SqlFormatter.EscapeApostrophes(teamCode);
                strTempTeamCode = SqlFormatter.WrapStringWithApostrophes(strTempTeamCode);

				Expression expClause = new Expression();
				//pare sub query
				string [] querylist = new string[1];
				// Subquery text for the IN predicate, reusing the already escaped and quoted team
				// code.
				querylist[0] = "SELECT OFFCODE FROM CNTEAMOFFR WHERE TEAMCODE = " + strTempTeamCode;
             
				//end of sub query
				expClause.AppendInPredicate("OFFCODE", querylist);
				Type myOfficerType = typeof(CnOfficer);
				SelectStatement myselect = SelectStatementBuilder.BuildStatement(myOfficerType, expClause);
				officers = (CnOfficer[])session.RetrieveObjectList(myselect, myOfficerType).ToArray(typeof(CnOfficer));
            }

            return officers;
        }

        /// <summary>
        /// Computes the result as miles × MilageRate plus hours × (HourlyRate × (1 +
        /// OnCostPercentage/100) + CarAllowance/140). For example, HourlyRate 20, OnCostPercentage
        /// 25, CarAllowance 1400 and Hours "2" give (25 + 10) × 2 = 70. Miles "10" at rate 0.5 adds
        /// 5, for a total of 75. Miles and Hours are parsed with Convert.ToDecimal, so non-numeric
        /// text throws.
        /// </summary>
        public NullableDecimal GetCnOfficerInspectionCost
                (PersistenceSession session, string officerCode, string Miles, string Hours)
        {
            CnOfficer officer = null;
            // Both parts start at zero, so an empty officer code, an unknown officer or an empty
            // Miles or Hours value contributes 0 to the sum.
            NullableDecimal mileageAllowance = new NullableDecimal(0);
            NullableDecimal hourlyAllowance = new NullableDecimal(0);

            if (!StringUtils.StringIsNullOrEmpty(officerCode))
            {
                    officer = GetCnOfficerByOfficerCode(session, officerCode);
                if (officer != null)
                {
                    if (!StringUtils.StringIsNullOrEmpty(Miles))
                    {
                        NullableDecimal miles = Convert.ToDecimal(Miles);
                        mileageAllowance = miles * officer.MilageRate;
                    }
                    if (!StringUtils.StringIsNullOrEmpty(Hours))
                    {
                        NullableDecimal OfficerTotalHourlyRate = officer.HourlyRate * 
                            (1 + officer.OnCostPercentage/100)
                            + officer.CarAllowance/140;
                        
                        NullableDecimal hrs = Convert.ToDecimal(Hours);
                        hourlyAllowance = hrs * OfficerTotalHourlyRate;
                    }
                }
            }

            return (mileageAllowance + hourlyAllowance);
        }
	}
}
