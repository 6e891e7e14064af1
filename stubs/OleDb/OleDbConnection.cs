// Stand-in for System.Data.OleDb's OleDbConnection and OleDbTransaction (Mono does not implement OLE DB):
// plays the Oracle OLE DB provider by handing on to Npgsql against the PostgreSQL database.
using System.Data.Common;
using Npgsql;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : IDisposable
	{
		internal readonly NpgsqlConnection Inner;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			// The real class requires Provider; this stub drops it.
			builder.Remove("Provider");
			Inner = new NpgsqlConnection(builder.ConnectionString);
		}

		public string ConnectionString { get { return Inner.ConnectionString; } }
		public ConnectionState State { get { return Inner.State; } }

		public void Open()
		{
			try { Inner.Open(); }
			catch (NpgsqlException ex) { throw new OleDbException(ex.Message, ex); }
		}

		public OleDbTransaction BeginTransaction()
		{
			// The real class throws on a closed connection; this stub opens it instead.
			if (Inner.State != ConnectionState.Open)
				Open();
			return new OleDbTransaction(this, Inner.BeginTransaction());
		}

		public void Close() { Inner.Close(); }
		public void Dispose() { Inner.Dispose(); }
	}

	public sealed class OleDbTransaction : IDisposable
	{
		internal readonly NpgsqlTransaction Inner;

		internal OleDbTransaction(OleDbConnection connection, NpgsqlTransaction inner)
		{
			Connection = connection;
			Inner = inner;
		}

		public OleDbConnection Connection { get; private set; }
		public void Commit() { Inner.Commit(); }
		public void Rollback() { Inner.Rollback(); }
		public void Dispose() { Inner.Dispose(); }
	}
}
