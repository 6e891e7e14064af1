// Stand-in for GALRENO.Persistence.PersistenceSession (the maker's object/relational mapper, not available): loads
// and stores mapped objects on the database that a database alias names, through the OLE DB stand-in. The SQL it
// writes itself takes values as parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using GALRENO.Persistence.Auditing;
using GALRENO.Persistence.ORMetadata;
using GALRENO.Persistence.QueryObjects;
using GALRENO.UniformAppServices;
using GALRENO.UniformAppServices.DbConnection;
using Npgsql;

namespace GALRENO.Persistence
{
	public class PersistenceSession : IDisposable
	{
		private readonly string m_connectionString;
		private OleDbConnection m_connection;
		private OleDbTransaction m_transaction;

		public PersistenceSession(string databaseID)
		{
			DatabaseID = databaseID;
			m_connectionString = DatabaseAliasHelper.GetConnectionString(databaseID);
		}

		public string DatabaseID { get; private set; }

		/// <summary>The transaction begun on the session; null outside one.</summary>
		public OleDbTransaction Transaction { get { return m_transaction; } }

		/// <summary>Whether retrievals inside a transaction run in it; otherwise they run on a connection of their own.</summary>
		public bool UseTransactionalConnectionForRetrieval { get; set; }

		private OleDbConnection Connection
		{
			get
			{
				if (m_connection == null)
					m_connection = ConnectionFactory.CreateOledbConnection(DatabaseID);
				if (m_connection.State != ConnectionState.Open)
					m_connection.Open();
				return m_connection;
			}
		}

		public void BeginTransaction()
		{
			m_transaction = Connection.BeginTransaction();
		}

		public void CommitTransaction()
		{
			m_transaction.Commit();
			m_transaction = null;
		}

		public void RollbackTransaction()
		{
			m_transaction.Rollback();
			m_transaction = null;
		}

		#region Retrieval

		/// <summary>The first object the statement selects, or null.</summary>
		public object RetrieveObject(SelectStatement statement, Type type)
		{
			return First(RetrieveObjectList(statement, type));
		}

		public object RetrieveObject(string sql, Type type)
		{
			return First(RetrieveObjectList(sql, type));
		}

		public object RetrieveObjectWithChildren(SelectStatement statement, Type type)
		{
			return First(RetrieveObjectListWithChildren(statement, type));
		}

		public object RetrieveObjectWithChildren(string sql, Type type)
		{
			return First(WithChildren(RetrieveObjectList(sql, type)));
		}

		public ArrayList RetrieveObjectList(SelectStatement statement, Type type)
		{
			return Query(statement.ToSql(ORMetadataServer.GetClassToDbMap(type)), type);
		}

		public ArrayList RetrieveObjectList(string sql, Type type)
		{
			return Query(sql, type);
		}

		public ArrayList RetrieveObjectListWithChildren(SelectStatement statement, Type type)
		{
			return WithChildren(RetrieveObjectList(statement, type));
		}

		public int SelectCount(string sql)
		{
			using (NpgsqlCommand command = Command(sql, m_transaction))
				return Convert.ToInt32(OleDbStatement.Run(command, c => c.ExecuteScalar()));
		}

		public int SelectCountEx(SelectCountStatement statement)
		{
			return SelectCount(statement.Sql);
		}

		private static object First(ArrayList list)
		{
			return list.Count == 0 ? null : list[0];
		}

		/// <summary>Fills an object of the type from each row; result columns fill the members the class map names.</summary>
		private ArrayList Query(string sql, Type type, params object[] values)
		{
			ClassToDbMap map = ORMetadataServer.GetClassToDbMap(type);
			bool ownConnection = m_transaction != null && !UseTransactionalConnectionForRetrieval;
			OleDbConnection connection = ownConnection ? ConnectionFactory.CreateOledbConnection(DatabaseID) : Connection;
			try
			{
				using (NpgsqlCommand command = OleDbStatement.Create(connection, ownConnection ? null : m_transaction, sql))
				{
					AddValues(command, values);
					return OleDbStatement.Run(command, c =>
					{
						ArrayList list = new ArrayList();
						using (NpgsqlDataReader reader = c.ExecuteReader())
						{
							while (reader.Read())
							{
								object obj = Activator.CreateInstance(type, true);
								for (int i = 0; i < reader.FieldCount; i++)
								{
									MemberToColumnMap member = map.GetMemberMapByColumnName(reader.GetName(i), null);
									if (member != null)
										ReflectionUtils.SetNamedMemberValue(obj, member.MemberName, member.MemberType, reader.GetValue(i));
								}
								list.Add(obj);
							}
						}
						return list;
					});
				}
			}
			finally
			{
				if (ownConnection)
					connection.Close();
			}
		}

		/// <summary>Fills the child objects and collections that the class maps name, and theirs in turn.</summary>
		private ArrayList WithChildren(ArrayList parents)
		{
			foreach (object parent in parents)
			{
				ClassToDbMap map = ORMetadataServer.GetClassToDbMap(parent.GetType());
				foreach (ChildMap child in map.ChildMaps)
				{
					ClassToDbMap childMap = ORMetadataServer.GetClassToDbMap(child.ChildType);
					SelectStatement select = new SelectStatement();
					select.LoadColumnAndTableListsFromClassMap(childMap);
					string sql = select.ToSql(childMap) + " WHERE " + child.ChildColumn + " = @p0"
						+ (child.OrderBy == "" ? "" : " ORDER BY " + child.OrderBy);
					ArrayList children = WithChildren(Query(sql, child.ChildType, ColumnValue(parent, map, child.ParentColumn)));
					object value;
					if (child.Member.Type.IsArray)
						value = children.ToArray(child.Member.Type.GetElementType());
					else if (typeof(IList).IsAssignableFrom(child.Member.Type))
						value = children;
					else
						value = First(children);
					ReflectionUtils.SetNamedMemberValue(parent, child.Member.MemberName, child.Member.MemberType, value);
				}
			}
			return parents;
		}

		#endregion

		#region Changes

		public void InsertObject(object obj)
		{
			IHasRowLevelAuditing audited = obj as IHasRowLevelAuditing;
			if (audited != null)
			{
				audited.CreateDate = DateTime.Now;
				audited.UpdateDate = DateTime.Now;
			}
			ClassToDbMap map = ORMetadataServer.GetClassToDbMap(obj.GetType());
			List<string> columns = new List<string>();
			List<string> markers = new List<string>();
			List<object> values = new List<object>();
			foreach (MemberToColumnMap member in map.GetRootTableMemberMaps())
			{
				columns.Add(member.ColumnName);
				markers.Add("@p" + values.Count);
				values.Add(MemberValue(obj, member));
			}
			Execute("INSERT INTO " + map.RootTableName + " (" + string.Join(", ", columns) + ") VALUES ("
				+ string.Join(", ", markers) + ")", values);
		}

		public void InsertObjects(object[] objects)
		{
			foreach (object obj in objects)
				InsertObject(obj);
		}

		/// <summary>Updates the row with the object's key values.</summary>
		public void UpdateObject(object obj)
		{
			IHasRowLevelAuditing audited = obj as IHasRowLevelAuditing;
			if (audited != null)
				audited.UpdateDate = DateTime.Now;
			ClassToDbMap map = ORMetadataServer.GetClassToDbMap(obj.GetType());
			List<string> assignments = new List<string>();
			List<object> values = new List<object>();
			foreach (MemberToColumnMap member in map.GetRootTableMemberMaps())
			{
				if (member.PrimaryKey == null)
				{
					assignments.Add(member.ColumnName + " = @p" + values.Count);
					values.Add(MemberValue(obj, member));
				}
			}
			Execute("UPDATE " + map.RootTableName + " SET " + string.Join(", ", assignments) + KeyWhere(obj, map, values), values);
		}

		/// <summary>Deletes the row with the object's key values.</summary>
		public void DeleteObject(object obj)
		{
			ClassToDbMap map = ORMetadataServer.GetClassToDbMap(obj.GetType());
			List<object> values = new List<object>();
			Execute("DELETE FROM " + map.RootTableName + KeyWhere(obj, map, values), values);
		}

		private static string KeyWhere(object obj, ClassToDbMap map, List<object> values)
		{
			MemberToColumnMap[] keys = map.GetPrimaryKeyMemberMaps(null);
			if (keys.Length == 0)
				throw new ORMetadataException("Type \"" + map.MappedType.FullName + "\" has no primary key mapped.");
			List<string> predicates = new List<string>();
			foreach (MemberToColumnMap key in keys)
			{
				predicates.Add(key.ColumnName + " = @p" + values.Count);
				values.Add(MemberValue(obj, key));
			}
			return " WHERE " + string.Join(" AND ", predicates);
		}

		private void Execute(string sql, List<object> values)
		{
			using (NpgsqlCommand command = Command(sql, m_transaction))
			{
				AddValues(command, values.ToArray());
				OleDbStatement.Run(command, c => c.ExecuteNonQuery());
			}
		}

		#endregion

		private NpgsqlCommand Command(string sql, OleDbTransaction transaction)
		{
			return OleDbStatement.Create(Connection, transaction, sql);
		}

		private static void AddValues(NpgsqlCommand command, object[] values)
		{
			for (int i = 0; i < values.Length; i++)
				command.Parameters.AddWithValue("p" + i, values[i]);
		}

		private static object MemberValue(object obj, MemberToColumnMap member)
		{
			return ValueMapper.ToDbValue(ReflectionUtils.GetNamedMemberValue(obj, member.MemberName, member.MemberType));
		}

		private static object ColumnValue(object obj, ClassToDbMap map, string column)
		{
			MemberToColumnMap member = map.GetMemberMapByColumnName(column, null);
			if (member == null)
				throw new ORMetadataException("Type \"" + map.MappedType.FullName + "\" maps no column \"" + column + "\".");
			return MemberValue(obj, member);
		}

		public void Dispose()
		{
			if (m_transaction != null)
				RollbackTransaction();
			if (m_connection != null)
				m_connection.Dispose();
			m_connection = null;
		}
	}
}
