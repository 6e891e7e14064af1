using System;
using System.Data;
using GALRENO.Persistence;
using GALRENO.Persistence.ORMetadata;
using GALRENO.DataAccess;

namespace GALRENO.CentralServices
{
	/// <summary>
	/// This produces a child's number by reading a counter column on the parent row and writing
	/// back the incremented value.
	/// </summary>
	public class ParentCountPrimaryKeyGenerator
	{
		/// <summary>
		/// Private ParentCountPrimaryKeyGenerator constructor as all methods are
		/// implemented as static members.  There is no reason to allow
		/// instantiation.
		/// </summary>
		private ParentCountPrimaryKeyGenerator() {}

		/// <summary>
		/// MakeParentCountPrimaryKey
		/// </summary>
		/// <param name="session">PersistenceSession object</param>
		/// <param name="pkeyDef">ParentCountColumnPrimaryKey object</param>
		/// <param name="domainObject">Domain-level business object</param>
		/// <param name="strDatabaseID">Database identifier</param>
		/// <returns>The Parent Count Primary Key value</returns>
		public static decimal MakeParentCountPrimaryKey(PersistenceSession session, ParentCountColumnPrimaryKey pkeyDef,
			object domainObject, string strDatabaseID)
		{
			ClassToDbMap domainObjectMap = ORMetadataServer.GetClassToDbMap(domainObject.GetType());

			//Build an sql string to achieve...
			//CLOSETYP -> CLOSETYP.CLOSE_RID ,CLOSURE.CLOSE_RID -> CLOSURE.CLOSE_RID
			string columnVal = null;
			decimal newCountPKeyVal = new decimal(0);

			string strWhereClause = " WHERE ";
			bool first = true;
			MemberToColumnMap memberMapForColumn = null;
			// Each key mapping compares the parent's ParentKeyColumn with this object's value for
			// ChildKeyColumn in its root table. The mappings are joined with AND.
			foreach(KeyMapping m in pkeyDef.Join.KeyMappings)
			{
				memberMapForColumn = domainObjectMap.GetMemberMapByColumnName(m.ChildKeyColumn,domainObjectMap.RootTableName);
				if(memberMapForColumn==null)
				{
					throw new ORMetadataException("Could not retrieve MemberToColumnMap for column \"" 
						+ domainObjectMap.RootTableName + "." + m.ChildKeyColumn + "\".");
				}
				columnVal = ValueMapper.ObjectValueToSqlFormattedString(domainObject,memberMapForColumn);
				if (first)
				{
					first = false;
					strWhereClause = strWhereClause + m.ParentKeyColumn + "=" + columnVal;
				}
				else
				{
					strWhereClause = strWhereClause + " AND " + m.ParentKeyColumn + "=" + columnVal;
				}
			}
			// FOR UPDATE locks the parent row until the transaction ends, so another session
			// waits here and then reads the count written by this one.
			string strCommand = "SELECT " + pkeyDef.ParentCountColumnName + " FROM " 
				+ pkeyDef.ParentTable + strWhereClause + " FOR UPDATE";
			object countResult	= OleDbHelper.ExecuteScalar(session.Transaction, CommandType.Text, strCommand);
			// A stored count of 4 gives 5, and 5 is written back. A NULL count starts at 1.
			if (countResult != System.DBNull.Value)
			{
				newCountPKeyVal = Convert.ToDecimal(countResult) + new decimal(1);
			}
			else
			{
				//No record existed previously with a count so now set it to 1
				newCountPKeyVal = new decimal(1);
			}

			//Update the CNT_RID with the required info for this new row
			strCommand = "UPDATE " + pkeyDef.ParentTable + " SET " + pkeyDef.ParentCountColumnName + "=" 
				+ newCountPKeyVal + strWhereClause;

			// The update reuses the same WHERE so it writes to the row that was read. Both
			// statements run in the session's transaction, so a rollback restores the counter.
			OleDbHelper.ExecuteScalar(session.Transaction, CommandType.Text, strCommand);
  			return newCountPKeyVal;
		}
	}
}
