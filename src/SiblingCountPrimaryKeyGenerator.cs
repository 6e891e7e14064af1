using System;

using GALRENO.Persistence;
using GALRENO.Persistence.ORMetadata;

using GALRENO.UniformAppServices;
using GALRENO.DataAccess;

namespace GALRENO.CentralServices
{
    /// <summary>
    /// Summary description for SiblingCountPrimaryKeyGenerator.
    /// </summary>
    public class SiblingCountPrimaryKeyGenerator
    {
        #region Constructors

        /// <summary>
        /// Private constructor used to prevent created of an instance.
        /// </summary>
        private SiblingCountPrimaryKeyGenerator()
        {
        }

        #endregion Constructors


        #region Public Methods

        /// <summary>
        /// Determines the next applicable value for a column (indicated in the supplied SiblingCountPrimaryKey) using
        /// the MAX() and +1 SQL operations over the specified domain object.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="pkeyDef"></param>
        /// <param name="domainObject"></param>
        /// <param name="strDatabaseID"></param>
        /// <returns></returns>
        public static decimal MakeSiblingCountPrimaryKey(PersistenceSession session,
                                SiblingCountPrimaryKey pkeyDef, object domainObject, string strDatabaseID)
        {
            // MAX() over no rows is NULL, so the first child under a parent gets 1.
            decimal retVal = new decimal(1);

            string strSql = buildSiblingCountPrimaryKeyQuery(pkeyDef, domainObject);

            // Runs inside the session's transaction, so rows inserted earlier in the same
            // transaction are counted.
            object objRetVal = OleDbHelper.ExecuteScalar(session.Transaction, 
                                            System.Data.CommandType.Text, strSql);

            if (objRetVal != System.DBNull.Value)
            {
                retVal = Convert.ToDecimal(objRetVal);
            }

            return retVal;
        }

        /// <summary>
        /// Builds a query to support the MAX() SQL operation used to determine the next valid
        /// value for a primary key column (indicated in the SiblingCountPrimaryKey). The query is built
        /// using the supplied domain object and the column names (from the ORMetaData ClassToDBMap)
        /// of the other columns in the primary key which are not the count column mapped in the
        /// SiblingCountPrimaryKey (the partial key).
        /// </summary>
        /// <param name="pkeyDef"></param>
        /// <param name="domainObject"></param>
        /// <returns></returns>
        private static string buildSiblingCountPrimaryKeyQuery(SiblingCountPrimaryKey pkeyDef, object domainObject)
        {
            ClassToDbMap autoGenPKTableMap = ORMetadataServer.GetClassToDbMap(domainObject.GetType());

            MemberToColumnMap[] sibPKeys = autoGenPKTableMap.GetPrimaryKeyMemberMaps(null);

            // build partial WHERE clause
            string strColumnValue = null;
            bool bFirstCondition = true;
            string strAutoGenPKeyWhereClause = " WHERE ";
            foreach(MemberToColumnMap m in sibPKeys)
            {
                // Every other primary-key column becomes a filter.
                if (pkeyDef.CountColumnName != m.ColumnName)
                {
                    strColumnValue = ValueMapper.ObjectValueToSqlFormattedString(domainObject, m);
                    
                    if (!bFirstCondition)
                    {
                        strAutoGenPKeyWhereClause += " AND ";
                    }
                    
                    strAutoGenPKeyWhereClause += m.ColumnName + "=" + strColumnValue;
                }

                if (bFirstCondition && strColumnValue != null)
                {
                    bFirstCondition = false;
                }
            }

            // Example: count column SEQNO and parent key APPREF='A1' give "SELECT MAX(SEQNO) + 1
            // AS SEQNO FROM <table> WHERE APPREF='A1'".
            string strSql = "SELECT MAX(" + pkeyDef.CountColumnName + ") + 1 AS " 
                            + pkeyDef.CountColumnName + " FROM " + autoGenPKTableMap.RootTableName + " "
                            + strAutoGenPKeyWhereClause;

            return strSql;
        }


        #endregion Private Methods
    }
}
