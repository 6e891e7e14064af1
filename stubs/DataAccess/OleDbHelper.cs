// Stand-in for GALRENO.DataAccess (the maker's data-access library, not available): OleDbHelper runs SQL text
// through the OLE DB stand-in.
using System;
using System.Data;
using System.Data.OleDb;

namespace GALRENO.DataAccess
{
	public sealed class OleDbHelper
	{
		private OleDbHelper() {}

		/// <summary>Runs a query on the connection; closing the reader closes the connection.</summary>
		public static OleDbDataReader ExecuteReader(OleDbConnection connection, CommandType commandType, string commandText)
		{
			return ExecuteReader(connection, commandText);
		}

		/// <summary>Runs a query on a new connection to the given database; closing the reader closes it.</summary>
		public static OleDbDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params OleDbParameter[] commandParameters)
		{
			return ExecuteReader(new OleDbConnection(connectionString), commandText, commandParameters);
		}

		/// <summary>Runs a statement in the transaction and returns the first column of the first row.</summary>
		public static object ExecuteScalar(OleDbTransaction transaction, CommandType commandType, string commandText)
		{
			if (transaction == null)
				throw new ArgumentNullException("transaction");
			return OleDbStatement.Run(OleDbStatement.Create(transaction.Connection, transaction, commandText), c => c.ExecuteScalar() ?? DBNull.Value);
		}

		private static OleDbDataReader ExecuteReader(OleDbConnection connection, string commandText, params OleDbParameter[] commandParameters)
		{
			try
			{
				return OleDbStatement.Run(OleDbStatement.Create(connection, null, commandText, commandParameters),
					c => new OleDbDataReader(c.ExecuteReader(), connection));
			}
			catch
			{
				connection.Close();
				throw;
			}
		}
	}
}
