// Stand-in for System.Data.OleDb.OleDbDataReader (Mono does not implement OLE DB): reads the rows Npgsql returns.
using Npgsql;

namespace System.Data.OleDb
{
	public sealed class OleDbDataReader : IDataReader
	{
		private readonly NpgsqlDataReader m_reader;
		private readonly OleDbConnection m_ownedConnection;

		internal OleDbDataReader(NpgsqlDataReader reader, OleDbConnection ownedConnection)
		{
			m_reader = reader;
			m_ownedConnection = ownedConnection;
		}

		public bool Read() { return m_reader.Read(); }
		public int FieldCount { get { return m_reader.FieldCount; } }
		public int GetOrdinal(string name) { return m_reader.GetOrdinal(name); }
		public object GetValue(int i) { return m_reader.GetValue(i); }
		public int GetValues(object[] values) { return m_reader.GetValues(values); }
		public bool IsDBNull(int i) { return m_reader.IsDBNull(i); }
		public decimal GetDecimal(int i) { return m_reader.GetDecimal(i); }
		/// <summary>
		/// GetName and the typed getters below are reachable only through the interfaces here,
		/// while the real reader makes them public.
		/// </summary>
		string IDataRecord.GetName(int i) { return m_reader.GetName(i); }
		bool IDataReader.IsClosed { get { return m_reader.IsClosed; } }

		/// <summary>Closing the reader closes the connection it was opened on.</summary>
		public void Close()
		{
			m_reader.Close();
			// The real reader closes its connection only under CommandBehavior.CloseConnection;
			// this one closes any connection it was given.
			if (m_ownedConnection != null)
				m_ownedConnection.Close();
		}

		public void Dispose() { Close(); }

		int IDataReader.Depth { get { return m_reader.Depth; } }
		int IDataReader.RecordsAffected { get { return m_reader.RecordsAffected; } }
		DataTable IDataReader.GetSchemaTable() { return m_reader.GetSchemaTable(); }
		bool IDataReader.NextResult() { return m_reader.NextResult(); }
		object IDataRecord.this[int i] { get { return m_reader[i]; } }
		object IDataRecord.this[string name] { get { return m_reader[name]; } }
		bool IDataRecord.GetBoolean(int i) { return m_reader.GetBoolean(i); }
		byte IDataRecord.GetByte(int i) { return m_reader.GetByte(i); }
		long IDataRecord.GetBytes(int i, long o, byte[] b, int bo, int l) { return m_reader.GetBytes(i, o, b, bo, l); }
		char IDataRecord.GetChar(int i) { return m_reader.GetChar(i); }
		long IDataRecord.GetChars(int i, long o, char[] b, int bo, int l) { return m_reader.GetChars(i, o, b, bo, l); }
		IDataReader IDataRecord.GetData(int i) { return m_reader.GetData(i); }
		string IDataRecord.GetDataTypeName(int i) { return m_reader.GetDataTypeName(i); }
		DateTime IDataRecord.GetDateTime(int i) { return m_reader.GetDateTime(i); }
		double IDataRecord.GetDouble(int i) { return m_reader.GetDouble(i); }
		Type IDataRecord.GetFieldType(int i) { return m_reader.GetFieldType(i); }
		float IDataRecord.GetFloat(int i) { return m_reader.GetFloat(i); }
		Guid IDataRecord.GetGuid(int i) { return m_reader.GetGuid(i); }
		short IDataRecord.GetInt16(int i) { return m_reader.GetInt16(i); }
		int IDataRecord.GetInt32(int i) { return m_reader.GetInt32(i); }
		long IDataRecord.GetInt64(int i) { return m_reader.GetInt64(i); }
		string IDataRecord.GetString(int i) { return m_reader.GetString(i); }
	}
}
