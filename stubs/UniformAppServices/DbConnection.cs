// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): database aliases and OLE DB connections.
using System.Configuration;

namespace GALRENO.UniformAppServices.DbConnection
{
	/// <summary>A database alias is an appSettings key whose value is the alias's connection string.</summary>
	public static class DatabaseAliasHelper
	{
		public static bool IsValidDatabaseID(string databaseID)
		{
			return !string.IsNullOrEmpty(databaseID) && !string.IsNullOrEmpty(ConfigurationManager.AppSettings[databaseID]);
		}

		public static string GetConnectionString(string databaseID)
		{
			if (!IsValidDatabaseID(databaseID))
				throw new UniformException("No connection string is configured for the database alias \"" + databaseID + "\".");
			return ConfigurationManager.AppSettings[databaseID];
		}
	}

	public static class ConnectionFactory
	{
		/// <summary>A new connection for the alias, not opened.</summary>
		public static System.Data.OleDb.OleDbConnection CreateOledbConnection(string databaseID)
		{
			return new System.Data.OleDb.OleDbConnection(DatabaseAliasHelper.GetConnectionString(databaseID));
		}
	}
}
