using System;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;
using GALRENO.Persistence.UniformSession;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Static helpers only; the private constructor blocks instances.
	/// </summary>
	public class CnDocumentTemplateManager
	{
		private CnDocumentTemplateManager()
		{
		}

        /// <summary>
        /// Retrives a CnDocumentTemplate object from the specified database as specified by the sub system
        /// and document ID values supplied. Optionally, due to poor DocumentTemplate XML storage performance
        /// with respect to nearly all Persistence Session / ORM operations, the CompleteSource string 
        /// of the CnDocument template object can be set before it is supplied so that any requirement to later 
        /// call the GetCompleteSource method on the document will not require the complete source to be retrieved.
        /// </summary>
        /// <param name="rPersistenceSession">Specifies the database to use</param>
        /// <param name="strSubSys">The sub system the document belongs to</param>
        /// <param name="strDocumentId">The document ID</param>
        /// <param name="bGetCompleteSrc">If true the complete source string will be retrieved before return</param>
        /// <returns>The requested CnDocumentTemplate object</returns>
		static public CnDocumentTemplate GetCnDocumentTemplateFromDb(PersistenceSession rPersistenceSession,
			string strSubSys, string strDocumentId, bool bGetCompleteSrc)
		{
			if (rPersistenceSession == null)
			{
				throw new ArgumentNullException("rPersistenceSession");
			}

			if (strSubSys == null)
			{
				throw new ArgumentNullException("strSubSys");
			}
			
			if (strDocumentId == null)
			{
				throw new ArgumentNullException("strDocumentId");
			}
			
			// Build the select statement
            Type typeCnDocumentTemplate = typeof(CnDocumentTemplate);

			SelectStatement selectStmt = new SelectStatement();
			selectStmt.LoadColumnAndTableListsFromClassMap(
				ORMetadataServer.GetClassToDbMap(typeCnDocumentTemplate));

			Expression criteriaClause = new Expression();
			
			criteriaClause.AppendBasicPredicate("SUBSYS", "=", 
				ValueMapper.SqlFormatInputValueForSelect(strSubSys, SqlDataType.String_Char));
			criteriaClause.AppendBasicPredicate("DOCID", "=", 
				ValueMapper.SqlFormatInputValueForSelect(strDocumentId, SqlDataType.String_Char));

			selectStmt.SearchCondition = new SearchByExpression(criteriaClause);
            CnDocumentTemplate rCnDocumentTemplate = (CnDocumentTemplate)rPersistenceSession.RetrieveObject(
				selectStmt, typeCnDocumentTemplate);

            // A missing template comes back as null with no source lookup. Failures inside
            // GetCompleteSource are logged rather than thrown, so the template can return with
            // CompleteSourceRetrieved still false.
            if (bGetCompleteSrc && rCnDocumentTemplate != null)
            {
                rCnDocumentTemplate.GetCompleteSource(rPersistenceSession);
            }

			return rCnDocumentTemplate;
        }
	}
}
