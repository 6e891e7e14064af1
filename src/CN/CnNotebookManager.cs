using System;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for CnNotebookManager.
	/// </summary>
	public class CnNotebookManager
	{
		/// <summary>
		/// Gets the notebook from the database. This is useful to determine if ineed to access the notebook
		/// difrectly for a Pax document table or just to extend Uniform's notebook controls.
		/// </summary>
		/// <param name="rPersistenceSession">PersistenceSession</param>
		/// <param name="strSubSys">Module of Uniform (eg. eh)</param>
		/// <param name="strMdKeyval">Techanical key of notebook required.</param>
		/// <returns>Null if not notebook found otherwise the ineresting notebook.</returns>
		public static CnNotebook GetCnNotebookFromDb(	PersistenceSession rPersistenceSession, 
			string strSubSys, string strMdKeyval)
		{
			// call the overloaded method with the default value of true to maintain the
			// backward compatibioity
			return GetCnNotebookFromDb(rPersistenceSession,strSubSys,strMdKeyval,true);
		}

		/// <summary>
		/// Gets the CnNotebook object by a given SubSystem and MdKeyVal_
		/// </summary>
		/// <param name="rPersistenceSession">The persistence session to use to connect to the request database</param>
		/// <param name="strSubSys">The source Sub-System</param>
		/// <param name="strMdKeyval">The source MdKeyVal</param>
        /// <param name="bGetNotebookFromOverflowTable">Allows the caller to prevent this methdo checking the overflow TABLE.</param>
		/// <returns>The CnNotebook object corresponding to the subsystem and technical key specified</returns>
		public static CnNotebook GetCnNotebookFromDb(	PersistenceSession rPersistenceSession, 
                                                        string strSubSys, string strMdKeyval, 
                                                        bool bGetNotebookFromOverflowTable)
		{
			// Checked before any statement is built, so a missing session fails here rather than
			// inside RetrieveObject.
			if (rPersistenceSession == null)
				throw new ArgumentNullException("rPersistenceSession");

			// Create a select statement
			Type myCnNotebookType = typeof(CnNotebook);

			SelectStatement myNotebookStatement = new SelectStatement();
			// Columns and table come from the class map for CnNotebook, so this query follows the
			// mapped fields.
			myNotebookStatement.LoadColumnAndTableListsFromClassMap(ORMetadataServer.GetClassToDbMap(myCnNotebookType));


			// Create the "where" clause
			Expression whereClause = new Expression();
			// Values go through ValueMapper for Varchar formatting rather than being placed in the
			// SQL text raw.
			whereClause.AppendBasicPredicate("SUBSYS", "=", ValueMapper.SqlFormatInputValueForSelect(strSubSys, SqlDataType.Varchar));
			whereClause.AppendBasicPredicate("MDKEYVAL", "=", ValueMapper.SqlFormatInputValueForSelect(strMdKeyval, SqlDataType.Varchar));

			myNotebookStatement.SearchCondition = new SearchByExpression(whereClause);

			CnNotebook myCnNotebook = (CnNotebook)rPersistenceSession.RetrieveObject(myNotebookStatement, myCnNotebookType);

			// Overflow pages are read only when a row was found and the caller allowed it.
			// Otherwise only Notebook is loaded and CompleteSource stays null.
			if (bGetNotebookFromOverflowTable && myCnNotebook != null)
			{
				myCnNotebook.GetCompleteNotebook(rPersistenceSession);
			}
      
			return myCnNotebook;
		}

	}
}
