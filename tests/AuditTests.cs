// Audit records through AuditManager, by the site's SCSITEPREF.AUDITFLAG; AuditItem's action codes.
using System;
using System.Linq;
using GALRENO.CentralServices.CN;
using GALRENO.CentralServices.SC;
using GALRENO.UniformAppServices;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>
	/// Checks that AuditManager.SaveAuditRecord writes a CNAUDIT row only when the site's
	/// SCSITEPREF.AUDITFLAG allows it and a user name is given, and that AuditItem maps action
	/// letters to AuditActionType. Each save runs inside WithAuditFlag, which sets the flag in the
	/// shared database and empties the site cache so AuditManager reads the new value. Rows then
	/// reads back what was written, filtered by a unique user name so rows from other runs never
	/// match.
	/// </summary>
	public class AuditTests
	{
		/// <summary>A caller's audited object (IAuditable other than AuditStatus is the caller's).</summary>
		class Case : IAuditable
		{
			/// <summary>
			/// The first test expects this fixed name in the ENTITYNAME column of the stored row.
			/// </summary>
			public string EntityName { get { return "PLAPPL"; } }
			public string UniqueIdentifier { get; set; }
			public string ReferenceValue { get; set; }
		}

		/// <summary>Runs body with the site's AUDITFLAG set to flag; the site row (shared) is added only if there is none
		/// and kept; the flag is restored and the site cache emptied through SiteInfoCache's own call before and after.</summary>
		static void WithAuditFlag(string flag, Action body)
		{
			TestDb.EnsureSite();
			string site;
			// Emptied first so the site id comes from the database rather than from an entry
			// cached by another test.
			SiteInfoCache.RemoveSiteInfoFromCache(TestDb.Alias);
			using (var session = TestDb.Session())
				site = SiteInfoCache.GetCurrentContextSiteInfo(session).SiteID;
			// Whether the row existed decides the cleanup: an existing row gets its old AUDITFLAG
			// back, and a row added here is deleted.
			bool had = (long)TestDb.Scalar("select count(*) from SCSITEPREF where SITEID = @p0", site) > 0;
			object old = TestDb.Scalar("select AUDITFLAG from SCSITEPREF where SITEID = @p0", site);
			if (had)
				TestDb.Exec("update SCSITEPREF set AUDITFLAG = @p0 where SITEID = @p1", flag, site);
			else
				TestDb.Exec("insert into SCSITEPREF (SITEID, AUDITFLAG) values (@p0, @p1)", site, flag);
			// Emptied again after the write so the body sees the new flag instead of the one
			// cached by the lookup above.
			SiteInfoCache.RemoveSiteInfoFromCache(TestDb.Alias);
			try { body(); }
			finally
			{
				if (had)
					TestDb.Exec("update SCSITEPREF set AUDITFLAG = @p0 where SITEID = @p1", old, site);
				else
					TestDb.Exec("delete from SCSITEPREF where SITEID = @p0", site);
				// Emptied last so later tests do not read this body's flag from the cache.
				SiteInfoCache.RemoveSiteInfoFromCache(TestDb.Alias);
			}
		}

		static void Save(IAuditable obj, string screen, string user, AuditActionType action)
		{
			using (var session = TestDb.Session())
				AuditManager.SaveAuditRecord(obj, screen, user, action, session);
		}

		/// <summary>The user's audit rows as "FORMNAME ACTION ENTITYNAME KEYVAL REFVAL", in insertion order.</summary>
		static string[] Rows(string user)
		{
			// string_agg gives null when the user has no rows, which the next line turns into an
			// empty array; rows are joined with '|' and sorted by CHANGEDATE.
			var rows = TestDb.Scalar("select string_agg(FORMNAME || ' ' || ACTION || ' ' || ENTITYNAME || ' ' || KEYVAL || ' ' || REFVAL, '|' order by CHANGEDATE) "
				+ "from CNAUDIT where USERNAME = @p0", user) as string;
			return rows == null ? new string[0] : rows.Split('|');
		}

		[Fact]
		public void AuditRecordIsStoredForEachFlagThatAllowsAuditing()
		{
			string user = TestDb.Unique("U");
			var audited = new Case { UniqueIdentifier = TestDb.Unique("K"), ReferenceValue = "PL/1" };
			var status = new AuditStatus { TechnicalKeyValue = TestDb.Unique("K"), RefVal = "EV/2" };
			DateTime before = DateTime.Now.AddSeconds(-1);
			WithAuditFlag("1", () => Save(audited, null, user, AuditActionType.Update));
			WithAuditFlag("2", () => Save(status, "STATUSSCR", user, AuditActionType.Delete));
			WithAuditFlag("3", () => Save(audited, "", user, AuditActionType.Insert));
			// Flags 1, 2 and 3 all audit. A null or empty screen is stored as UFWEB, while
			// AuditStatus keeps the given screen, entity CNEVENTLOG and letter E for Delete.
			Assert.Equal(new[] { "UFWEB U PLAPPL " + audited.UniqueIdentifier + " PL/1", "STATUSSCR E CNEVENTLOG " + status.TechnicalKeyValue + " EV/2",
				"UFWEB I PLAPPL " + audited.UniqueIdentifier + " PL/1" }, Rows(user));
			Assert.InRange((DateTime)TestDb.Scalar("select min(CHANGEDATE) from CNAUDIT where USERNAME = @p0", user), before, DateTime.Now);
		}

		[Fact]
		public void NothingIsStoredWithoutUserNameOrWhenTheSiteDoesNotAudit()
		{
			string user = TestDb.Unique("U");
			var audited = new Case { UniqueIdentifier = TestDb.Unique("K"), ReferenceValue = "PL/1" };
			// Flag 0 and a null flag both store nothing; with flag 1, a null or empty user name
			// also stores nothing.
			WithAuditFlag("0", () => Save(audited, null, user, AuditActionType.Insert));
			WithAuditFlag(null, () => Save(audited, null, user, AuditActionType.Insert));
			WithAuditFlag("1", () => { Save(audited, null, null, AuditActionType.Insert); Save(audited, null, "", AuditActionType.Insert); });
			// Counted by KEYVAL rather than by user, so the saves with a null or empty user are
			// included.
			Assert.Equal(0L, (long)TestDb.Scalar("select count(*) from CNAUDIT where KEYVAL = @p0", audited.UniqueIdentifier));
		}

		[Fact]
		public void ActionCodesReadDAndEAsDeleteAndRefuseOthers()
		{
			var item = new AuditItem();
			// D and E both read as Delete, but writing Delete back gives E, so D does not survive
			// a round trip.
			foreach (var c in new[] { Tuple.Create("D", AuditActionType.Delete), Tuple.Create("E", AuditActionType.Delete),
				Tuple.Create("I", AuditActionType.Insert), Tuple.Create("U", AuditActionType.Update) })
			{
				item.Action = c.Item1;
				Assert.Equal(c.Item2, item.AuditActionType);
			}
			item.AuditActionType = AuditActionType.Delete;
			Assert.Equal("E", item.Action);
			// An unknown code and null both throw UniformException, from the property setter and
			// from the static converter.
			Assert.Throws<UniformException>(() => item.Action = "X");
			Assert.Throws<UniformException>(() => AuditItem.ActionStringToAuditActionType(null));
		}
	}
}
