// Stand-in for the Oracle OLE DB provider's command handling (Mono does not implement OLE DB): turns the Oracle
// and ODBC forms that the given SQL uses into PostgreSQL's and runs them through Npgsql.
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace System.Data.OleDb
{
	internal static class OleDbStatement
	{
		private static readonly Regex s_call = new Regex(@"^\s*\{\s*call\s+([\w.]+)\s*\((.*)\)\s*\}\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex s_nextval = new Regex(@"\b([\w$#]+)\.nextval\b", RegexOptions.IgnoreCase);

		/// <summary>Makes a command on the connection (in the transaction when one is given) for the SQL text.</summary>
		internal static NpgsqlCommand Create(OleDbConnection connection, OleDbTransaction transaction, string sql, params OleDbParameter[] parameters)
		{
			if (connection.State != ConnectionState.Open)
				connection.Open();
			NpgsqlCommand command = new NpgsqlCommand();
			command.Connection = connection.Inner;
			if (transaction != null)
				command.Transaction = transaction.Inner;
			Match call = s_call.Match(sql);
			if (call.Success)
			{
				// {call pkg.proc(?, {resultset 0, cursor}, ?)}: the function returns the cursor's rows; only input
				// parameters are handed to it.
				StringBuilder args = new StringBuilder();
				foreach (OleDbParameter p in parameters ?? new OleDbParameter[0])
				{
					if (p.Direction != ParameterDirection.Input)
						continue;
					args.Append(args.Length == 0 ? "" : ", ").Append("@p").Append(command.Parameters.Count);
					command.Parameters.AddWithValue("p" + command.Parameters.Count, p.Value ?? DBNull.Value);
				}
				command.CommandText = "SELECT * FROM " + call.Groups[1].Value + "(" + args + ")";
				return command;
			}
			sql = s_nextval.Replace(sql, "nextval('$1')");
			// ? markers become positional parameters; text inside quotes is left alone.
			StringBuilder text = new StringBuilder();
			bool quoted = false;
			int marker = 0;
			foreach (char c in sql)
			{
				if (c == '\'')
					quoted = !quoted;
				if (c == '?' && !quoted)
				{
					text.Append("@p").Append(marker);
					command.Parameters.AddWithValue("p" + marker, parameters[marker].Value ?? DBNull.Value);
					marker++;
				}
				else
					text.Append(c);
			}
			command.CommandText = text.ToString();
			return command;
		}

		/// <summary>Runs a command, reporting a database failure as OLE DB does.</summary>
		internal static T Run<T>(NpgsqlCommand command, Func<NpgsqlCommand, T> action)
		{
			try
			{
				return action(command);
			}
			catch (NpgsqlException ex)
			{
				throw new OleDbException(ex.Message + " [" + command.CommandText + "]", ex);
			}
		}
	}
}
