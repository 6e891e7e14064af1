/*
 * Builds the full text of one notebook entry. It starts from the Notebook field and then appends
 * each overflow page read from OCNNOTEBOOK for the same SUBSYS and MDKEYVAL, taken in SEGM order.
 * The loaded object must already have MdKeyVal and SubSys set before GetCompleteNotebook is
 * called. The assembled text is cached in m_strCompleteNotebook and exposed through
 * CompleteSource. CompleteSourceRetrieved reports whether a previous call finished reading every
 * row.
 */
using System;
using GALRENO.UniformAppServices;
using GALRENO.Persistence;
using System.Data;
using GALRENO.DataAccess;
using GALRENO.Persistence.ORMetadata;
using GALRENO.Persistence.QueryObjects;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for CnNotebook.
	/// </summary>
	public class CnNotebook
	{
		public string SubSys;

		public string MdKeyVal;

		public TrueFalseCharField UseWordProcessor;

		public string U_VERSION;

		public string Notebook;

        private string m_strCompleteNotebook;

		/// <summary>
		/// Set only after every overflow row has been read, so later calls reuse the cached text.
		/// If a read fails the flag stays false and the next call queries again.
		/// </summary>
		private bool m_bCheckedForOverFlowSegments = false;

		public bool CompleteSourceRetrieved
		{
			get
			{
				return m_bCheckedForOverFlowSegments;
			}
		}

		public string CompleteSource
		{
			get
			{
				return m_strCompleteNotebook;
			}
		}

		public string GetCompleteNotebook(PersistenceSession session)
		{
			if (session == null)
				throw new ArgumentNullException("session");

			// Both halves of the key feed the WHERE clause, so without them there is no row to
			// match and the call fails before any database work.
			if(StringUtils.StringIsNullOrEmpty(MdKeyVal) || StringUtils.StringIsNullOrEmpty(SubSys))
				throw new Exception("Cannot obtain full paragraph for this object as there is no primary key data for this object");

			if(m_bCheckedForOverFlowSegments == false)
			{
                IDataReader dataReader = null;
                try
                {
                    string strSelectSQL = "SELECT DATA,SEGM FROM OCNNOTEBOOK";

                    // Each key value has its apostrophes escaped and is then wrapped in quotes
                    // before being concatenated into the SQL text.
                    strSelectSQL = strSelectSQL + " WHERE SUBSYS = " + SqlFormatter.WrapStringWithApostrophes(SqlFormatter.EscapeApostrophes(SubSys));
                    strSelectSQL = strSelectSQL + " AND MDKEYVAL= " + SqlFormatter.WrapStringWithApostrophes(SqlFormatter.EscapeApostrophes(MdKeyVal));
                    // Sorting by SEGM appends the pages in segment order rather than in whatever
                    // order the rows come back.
                    strSelectSQL +=	" ORDER BY SEGM ASC";

                    System.Data.OleDb.OleDbConnection conn = UniformAppServices.DbConnection.ConnectionFactory.CreateOledbConnection(session.DatabaseID);
                    dataReader = OleDbHelper.ExecuteReader(conn,CommandType.Text,strSelectSQL);

                    int iDataOrdinal = dataReader.GetOrdinal("DATA");
                    int iSegmentOrdinal = dataReader.GetOrdinal("SEGM");

                    // The in-memory Notebook is the first page, and overflow rows are added after
                    // it.
                    m_strCompleteNotebook = Notebook; //Start off with initial note

                    //Fetch any overflow content held against the object
                    while (dataReader.Read())
                    {
                        string strSegm = dataReader.GetValue(iSegmentOrdinal).ToString();

                        //Remove segmented content put inside page 1
                        if ((m_strCompleteNotebook.Length >= strSegm.Length) &&
                            (m_strCompleteNotebook.EndsWith(strSegm)))
                        {
                            m_strCompleteNotebook = m_strCompleteNotebook.Remove((m_strCompleteNotebook.Length - strSegm.Length),strSegm.Length);    
                        }

                        //Handle each additional segment
                        if (!dataReader.IsDBNull(iDataOrdinal))
                        {
                            object objNextPage = dataReader.GetValue(iDataOrdinal);
                            m_strCompleteNotebook  = m_strCompleteNotebook + Convert.ToString(objNextPage);
                        }
                    }

                    m_bCheckedForOverFlowSegments = true;
                }

                catch (Exception exc)
                {
                    // The error is logged and not rethrown. The method then returns whatever
                    // m_strCompleteNotebook holds at that point, which may be partly built or
                    // null.
                    LogService.ProcessScopedLog.Error("Failed to retrive the full Notebook nontent from the database (SubSys: " + SubSys + ", MdKeyVal: " + MdKeyVal + ")", exc);
                }
                finally
                {
                    if (dataReader != null)
                        dataReader.Dispose();
                }
			}

			// Returns the cached text on repeat calls, even if Notebook has changed since it was
			// built.
			return m_strCompleteNotebook;			
		}
	}
}
