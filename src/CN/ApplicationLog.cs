/*
 * Saves and reads application log records and their links to properties. GenerateApplicationLog
 * gets a log item and a property link from an IGeneratesApplicationLog object and writes them
 * through a PersistenceSession. For a new object it inserts the log item, plus the link when the
 * link's keys are set. For an existing object it counts rows with the same KEYVAL and SUBSYS, then
 * inserts or updates the log item. The two query methods join the log table CNAPPLLOG to the link
 * table CNAPPLPROP on KEYVAL, so log rows can be fetched by the property key held in PRKEYVAL.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using GALRENO.UniformAppServices;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for ApplicationLog.
	/// </summary>
	public class ApplicationLogItem
	{
        #region attributes

		/// <summary>
		/// Together with Subsys, this is the pair GenerateApplicationLog counts on to choose
		/// between insert and update.
		/// </summary>
		public string KeyVal;
		public string Subsys; 
		public string RefVal; 
		public string SysID; 
		public string Status;
		public string Description; 
		public string Details; 
		public string RecType;
		public string DbRec;
		public string Outcome;
		public NullableTypes.NullableDateTime CreatedDate;
		public NullableTypes.NullableDateTime ClosedDate;
		public string U_VERSION; 

		#endregion

		public ApplicationLogItem()
		{
		}

	}

	public class ApplicationLogManager
	{
		/// <summary>
		/// Saves the generator's log item and, only for new objects, its property link; each is
		/// skipped when the generator returns null for it.
		/// </summary>
		public static void GenerateApplicationLog(IGeneratesApplicationLog logGenerator, 
			bool bObjectIsNew, PersistenceSession persistSession)
		{
			// A null item skips the log write, but the link step below still runs.
			ApplicationLogItem logItem = logGenerator.GetApplicationLogItem();

			if(logItem != null)
			{
				if(bObjectIsNew)
					persistSession.InsertObject(logItem);
				else
				{
					// The class map of the item's runtime type supplies the table the count query
					// runs against.
					ClassToDbMap map = ORMetadataServer.GetClassToDbMap(logItem.GetType());
					SearchByFreeSql search = new SearchByFreeSql("KEYVAL='" + SqlFormatter.EscapeApostrophes(logItem.KeyVal) + "' AND SUBSYS = '" +
                                                        SqlFormatter.EscapeApostrophes(logItem.Subsys) + "'");
					string strCountSql = SqlBuilder.BuildSelectCountSql(map, search);
					int nCount = persistSession.SelectCount(strCountSql);
					// A count of zero means no stored row yet, so an existing object can still get
					// its first log row by insert.
					if(nCount == 0)
						persistSession.InsertObject(logItem);
					else
						persistSession.UpdateObject(logItem);
				}
			}

			// Only new objects get a link inserted, so a later update never adds a second link.
			if(bObjectIsNew)
			{
				ApplicationPropertyLink link = logGenerator.GetApplicationPropertyLink();
				if(link != null && link.PropertyKeyVal != null && link.KeyVal != null)
					persistSession.InsertObject(link);
			}
		}

        /// <summary>
        /// Returns log rows linked to the property key strKeyVal, optionally limited to the given
        /// subsystems and ordered by SUBSYS, or null instead of an empty list when nothing matches.
        /// </summary>
        public static ArrayList GetApplicationLogRecsByKeyVal(string strKeyVal, 
                                            ArrayList arrModuleList, PersistenceSession persistSession)
		{
			string strSubsysClause = "";
			// One module gives IN ('X'), several are joined in the loop, and an empty list adds no
			// filter, so every subsystem is returned.
			if(arrModuleList.Count == 1)
				strSubsysClause = " AND A.SUBSYS IN ('" + SqlFormatter.EscapeApostrophes((string)arrModuleList[0]) + "')";
			else if(arrModuleList.Count > 0)
			{
				strSubsysClause = " AND A.SUBSYS IN (";
				foreach(string strModLit in arrModuleList)
					strSubsysClause += "'" + SqlFormatter.EscapeApostrophes(strModLit) + "',";
				// Removes the comma after the last item; for modules A and B, " AND A.SUBSYS IN
				// ('A','B'," becomes "... IN ('A','B'" and then gains the closing bracket.
				strSubsysClause = strSubsysClause.Substring(0, strSubsysClause.Length-1);
				strSubsysClause += ")";
			}

			string strSql = "SELECT A.KEYVAL, A.SUBSYS, A.REFVAL, A.OPENDD, A.CLOSEDD, " +
                            "A.DESCR, A.STATUS FROM CNAPPLLOG A, CNAPPLPROP B ";
			strSql += "WHERE B.KEYVAL = A.KEYVAL AND B.PRKEYVAL = '" +
                                                        SqlFormatter.EscapeApostrophes(strKeyVal) + "' ";
			if(strSubsysClause != "")
				strSql += strSubsysClause;
			strSql += " ORDER BY A.SUBSYS";

			// Callers must test for null, not for an empty list.
			ArrayList arr = persistSession.RetrieveObjectList(strSql, typeof(ApplicationLogItem));
			if(arr.Count == 0)
				return null;
			else
				return arr;
		}

    /// <summary>
    /// Retrieve list of Extended Property History objects for a list of Property KeyVals passed in.
    /// </summary>
    /// <param name="propertyKeyValues"></param>
    /// <param name="persistSession"></param>
    /// <returns></returns>
    public CNApplicationLogItem[] GetExtendedPropertyHistoryByPropertyKeys(string[] propertyKeyValues, PersistenceSession persistSession)
    {
        // Selects the mapped columns of CNApplicationLogItem, keeping only rows whose KEYVAL
        // appears in a subquery of CNAPPLPROP keys for the given properties.
        SelectStatement sel = new SelectStatement();
        Expression exp = new Expression();
        ArrayList subSelectList = new ArrayList();
        CNApplicationLogItem[] retVal = null;
        String propertyKeyValueList = "";

        try
        {
            sel.LoadColumnAndTableListsFromClassMap(ORMetadataServer.GetClassToDbMap(typeof(CNApplicationLogItem)));

            // bFirst puts commas only between items; keys P1 and P2 give 'P1','P2'.
            bool bFirst = true;
            foreach (string strPrp in propertyKeyValues)
            {
                if (!bFirst)
                    propertyKeyValueList += ",";
                propertyKeyValueList += "'" + SqlFormatter.EscapeApostrophes(strPrp) + "'";
                bFirst = false;
            }
            // The whole subquery text is the only entry handed to AppendInPredicate for KEYVAL.
            subSelectList.Add("SELECT B.KEYVAL FROM CNAPPLPROP B WHERE B.PRKEYVAL IN (" + propertyKeyValueList + ")");
            exp.AppendInPredicate("KEYVAL", ((String[])subSelectList.ToArray(typeof(string))));
            sel.SearchCondition = new SearchByExpression(exp);

            Type type = typeof(CNApplicationLogItem);
            // ToArray(type) gives a typed array, so no matches yields an empty array rather than
            // the null returned by GetApplicationLogRecsByKeyVal.
            retVal = (CNApplicationLogItem[])(persistSession.RetrieveObjectList(sel, type).ToArray(type));
        }
        catch (Exception ex)
        {
            // Logs the exception, then rethrows it unchanged so the caller still sees the failure.
            LogService.ProcessScopedLog.Error(ex);
            throw;
        }
        catch
        {
            throw;
        }
        return retVal;
    }

	}  // class ApplicationLogManager
}
