// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): SqlFormatter.
using System;
using System.Globalization;

namespace GALRENO.UniformAppServices
{
	public static class SqlFormatter
	{
		/// <summary>Doubles every apostrophe so the text can stand inside a SQL string literal.</summary>
		public static string EscapeApostrophes(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>Puts apostrophes around the text as it is (no escaping: callers escape first).</summary>
		public static string WrapStringWithApostrophes(string value)
		{
			return "'" + value + "'";
		}

		/// <summary>Returns the text with every backslash doubled.</summary>
		public static string EscapeBackSlash(string value)
		{
			return value == null ? null : value.Replace("\\", "\\\\");
		}

		/// <summary>
		/// A date literal with its time of day, as Oracle's TO_DATE('14/12/2026 13:45:00','DD/MM/YYYY HH24:MI:SS') gives it:
		/// TIMESTAMP '2026-12-14 13:45:00' (PostgreSQL's to_date would drop the time).
		/// </summary>
		public static string DateAsOraToDateString(DateTime value)
		{
			return "TIMESTAMP '" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
		}
	}
}
