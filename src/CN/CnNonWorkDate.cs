/*
 * Maps a non-work date record, a date with two true/false flags, and offers a static lookup that
 * loads the record for a given date through a persistence session.
 */
using System;
using GALRENO.Persistence;
using GALRENO.Persistence.ORMetadata;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.UniformSession;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
    /// <summary>
    /// Summary description for CN_NON_WORK_DATE.
    /// </summary>
    public class CnNonWorkDate
    {
        private NullableTypes.NullableDateTime specifiedDate;
        private TrueFalseCharField isNonWorkDay;
        private TrueFalseCharField isDiesNonDay;

        public NullableTypes.NullableDateTime SpecifiedDate
        {
            get { return this.specifiedDate; }
            set { this.specifiedDate = value; }
        }

        public TrueFalseCharField IsNonWorkDay
        {
            get { return this.isNonWorkDay; }
            set { this.isNonWorkDay = value; }
        }
        public TrueFalseCharField IsDiesNonDay
        {
            get { return this.isDiesNonDay; }
            set { this.isDiesNonDay = value; }
        }


		public static CnNonWorkDate GetNonWorkDateRecordFor(System.DateTime date, PersistenceSession session)
		{
			SelectStatement selStmt = new SelectStatement();
			Expression criteriaClause = new Expression();
			
			// DateTime.ToString() uses the current culture's default format and includes the time
			// of day, so the text passed to ValueMapper depends on the culture and on any time
			// part of the date.
			String dateStr = date.ToString();
			// The selected columns and table come from the class-to-database map for
			// CnNonWorkDate.
			selStmt.LoadColumnAndTableListsFromClassMap(ORMetadataServer.GetClassToDbMap(typeof(CnNonWorkDate)));

			criteriaClause.AppendBasicPredicate("NWDATE", ValueComparisonOperator.EQUALS, 
				     ValueMapper.SqlFormatInputValueForSelect(dateStr, SqlDataType.DateTime));
			selStmt.SearchCondition = new SearchByExpression(criteriaClause);

			// The single NWDATE equality predicate is the only filter, and the retrieved object is
			// cast to CnNonWorkDate.
			return (CnNonWorkDate)session.RetrieveObject(selStmt, typeof(CnNonWorkDate));
		}
    }
}
