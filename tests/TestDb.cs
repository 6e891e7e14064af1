// Test helper: direct database access and unique names for the tests (all share one database).
using System;
using System.Configuration;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

// One shared database and shared static caches: run the tests one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALRENO.CentralServices.Tests
{
	public static class TestDb
	{
		public const string Alias = "UNIFORM";

		/// <summary>The alias's connection string without its Provider= part, for Npgsql.</summary>
		public static string ConnectionString
		{
			get
			{
				string s = ConfigurationManager.AppSettings[Alias];
				if (s == null) throw new InvalidOperationException("appSettings has no " + Alias);
				return Regex.Replace(s, @"(^|;)\s*Provider\s*=[^;]*", "").TrimStart(';');
			}
		}

		/// <summary>Runs sql with positional parameters @p0, @p1, ...; returns the rows affected.</summary>
		public static int Exec(string sql, params object[] values)
		{
			using (var con = new NpgsqlConnection(ConnectionString))
			using (var cmd = Command(con, sql, values))
				return cmd.ExecuteNonQuery();
		}

		/// <summary>Runs sql with positional parameters @p0, @p1, ...; returns the first column of the first row (null for none / DBNull).</summary>
		public static object Scalar(string sql, params object[] values)
		{
			using (var con = new NpgsqlConnection(ConnectionString))
			using (var cmd = Command(con, sql, values))
			{
				object o = cmd.ExecuteScalar();
				return o is DBNull ? null : o;
			}
		}

		public static GALRENO.Persistence.PersistenceSession Session()
		{
			return new GALRENO.Persistence.PersistenceSession(Alias);
		}

		/// <summary>The site row is shared by every test of the database: inserted when there is none, never deleted.</summary>
		public static void EnsureSite()
		{
			TestDb.Exec("insert into SCSITEINFO (SITEID, SITENAME) select 'T1', 'Test site' where not exists (select 1 from SCSITEINFO)");
		}

		/// <summary>A user for technical keys, with the site row they need.</summary>
		public static GALRENO.CentralServices.SC.UniformUser User()
		{
			EnsureSite();
			return new GALRENO.CentralServices.SC.UniformUser { UserNum = 5, Name = "TESTER" };
		}

		static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 4).ToUpperInvariant();
		static int counter;

		/// <summary>prefix plus a short suffix unique to this process (4 random hex digits) and call (a counter).</summary>
		public static string Unique(string prefix)
		{
			return prefix + run + System.Threading.Interlocked.Increment(ref counter);
		}

		static NpgsqlCommand Command(NpgsqlConnection con, string sql, object[] values)
		{
			if (values == null) values = new object[] { null }; // a lone null argument arrives as a null array
			con.Open();
			var cmd = new NpgsqlCommand(sql, con);
			for (int i = 0; i < values.Length; i++)
				cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
			return cmd;
		}
	}
}
