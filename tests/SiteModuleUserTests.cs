// Site, module and user information through SiteInfoCache, ModuleHelper, ModuleFlagManager, ModuleLicenceCache, UserHelper.
using System;
using System.Linq;
using GALRENO.CentralServices.SC;
using GALRENO.UniformAppServices;
using GALRENO.UniformAppServices.Cryptography;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>Site, module and user rows for the SC tests.</summary>
	static class ScData
	{
		/// <summary>The stored form of a password, as LoginEngine derives it through UniCrypto.</summary>
		public static string Stored(string password)
		{
			// Encrypts the password with PW in front and drops the first two characters of the
			// result. NewUser never passes null here, as it stores null instead.
			return UniCrypto.Encrypt("PW" + password, "PW").Substring(2);
		}

		/// <summary>A new SCUSER row with the smallest free user number (technical keys hold three base-36 digits of it); returns its name.</summary>
		public static string NewUser(string password, string homeModule = null, string offCode = null, string spatial = null)
		{
			string name = TestDb.Unique("U");
			// One insert-select takes the least number from 1 to 46655 that no SCUSER row uses;
			// 46655 is the largest value three base-36 digits can hold. Choosing and storing the
			// number therefore happen in one statement.
			TestDb.Exec("insert into SCUSER (USERNAME, USERNUM, PASSWORD, HOMEMODULE, OFFCODE, SPATIAL) select @p0, min(n), @p1, @p2, @p3, @p4"
				+ " from generate_series(1, 46655) n where n not in (select USERNUM from SCUSER)",
				name, password == null ? null : Stored(password), homeModule, offCode, spatial);
			return name;
		}

		/// <summary>
		/// There is one generator for the class, so repeated calls continue one random sequence
		/// instead of starting new ones.
		/// </summary>
		static readonly Random random = new Random();

		/// <summary>A three-letter module code that the table's column does not hold yet.</summary>
		public static string FreeSubSys(string table, string column = "SUBSYS")
		{
			while (true)
			{
				// Q plus two random capital letters gives 676 possible codes; the loop returns the
				// first one the given column does not hold.
				string code = "Q" + (char)('A' + random.Next(26)) + (char)('A' + random.Next(26));
				if (Convert.ToInt32(TestDb.Scalar("select count(*) from " + table + " where " + column + " = @p0", code)) == 0)
					return code;
			}
		}
	}

	/// <summary>
	/// Each test writes rows and reads them back through the helpers. Codes come from
	/// ScData.FreeSubSys and names from TestDb.Unique, so existing rows stay out of the results.
	/// </summary>
	public class SiteModuleUserTests
	{
		[Fact]
		public void SiteInfoIsReadOnceWithItsPreferencesOrDefaults()
		{
			TestDb.EnsureSite();
			using (var session = TestDb.Session())
			{
				// Clearing the cache first makes this read go to the table; the second read is
				// then expected to return the very same cached object.
				SiteInfoCache.RemoveSiteInfoFromCache(session.DatabaseID);
				SiteInfo site = SiteInfoCache.GetCurrentContextSiteInfo(session);
				Assert.Equal(1L, TestDb.Scalar("select count(*) from SCSITEINFO where SITEID = @p0", site.SiteID));
				Assert.NotNull(site.SitePreferences);
				Assert.Same(site, SiteInfoCache.GetCurrentContextSiteInfo(session));
			}
			// Other site tables on this connection only (temporary tables shadow the shared ones): a site with
			// preferences, a site without, no site at all.
			using (var session = TestDb.Session())
			{
				try
				{
					session.BeginTransaction();
					// The temporary tables exist only on this transaction's connection, so
					// retrieval is switched to it. On commit drop removes them when the
					// transaction ends, and where false copies the columns with no rows.
					session.UseTransactionalConnectionForRetrieval = true;
					session.SelectCount("create temp table SCSITEINFO on commit drop as select * from public.SCSITEINFO where false");
					session.SelectCount("create temp table SCSITEPREF on commit drop as select * from public.SCSITEPREF where false");
					session.SelectCount("insert into SCSITEINFO (SITEID, SITENAME) values ('S1', 'Shire')");
					session.SelectCount("insert into SCSITEPREF (SITEID, AUDITFLAG) values ('S1', '2')");
					// The cache is cleared before each read; otherwise the site cached in the
					// previous step would be returned.
					SiteInfoCache.RemoveSiteInfoFromCache(session.DatabaseID);
					SiteInfo site = SiteInfoCache.GetCurrentContextSiteInfo(session);
					Assert.Equal("Shire", site.SiteName);
					// An AUDITFLAG of '2' is expected to turn auditing on.
					Assert.True(site.SitePreferences.IsAuditingEnabled());
					session.SelectCount("delete from SCSITEPREF");
					SiteInfoCache.RemoveSiteInfoFromCache(session.DatabaseID);
					site = SiteInfoCache.GetCurrentContextSiteInfo(session);
					// With no preference row, the preferences object still exists, with a null
					// flag and auditing off.
					Assert.Null(site.SitePreferences.AuditFlag);
					Assert.False(site.SitePreferences.IsAuditingEnabled());
					session.SelectCount("delete from SCSITEINFO");
					SiteInfoCache.RemoveSiteInfoFromCache(session.DatabaseID);
					// With no site row, the read throws rather than returning null.
					var ex = Assert.Throws<UniformException>(() => SiteInfoCache.GetCurrentContextSiteInfo(session));
					Assert.Equal("No Site Information is stored in this database.", ex.Message);
				}
				finally
				{
					// The cache is cleared again in finally, so a site read from the temporary
					// tables is not served to later reads.
					SiteInfoCache.RemoveSiteInfoFromCache(session.DatabaseID);
				}
			}
		}

		[Fact]
		public void ModulesAreNamedAndListed()
		{
			string subSys = ScData.FreeSubSys("SCMODULE");
			TestDb.Exec("insert into SCMODULE (SUBSYS, MODULENAME) values (@p0, 'Planning')", subSys);
			using (var session = TestDb.Session())
			{
				Assert.Equal("Planning", ModuleHelper.GetModuleNameBySubSys(subSys, session));
				Assert.Equal("Planning", ModuleHelper.GetModulesDetails(session).Single(m => m.SubSys == subSys).ModuleName);
				// The listing holds every SCMODULE row, so its length equals the count of the
				// table.
				Assert.Equal(Convert.ToInt32(TestDb.Scalar("select count(*) from SCMODULE")), ModuleHelper.GetModulesDetails(session).Length);
				// An unused code throws instead of giving null.
				Assert.Throws<UniformException>(() => ModuleHelper.GetModuleNameBySubSys(ScData.FreeSubSys("SCMODULE"), session));
			}
		}

		[Fact]
		public void ModuleFlagIsEnforcedOnlyForOptionTAndCachedUntilRemoved()
		{
			string subSys = ScData.FreeSubSys("SCMODFLAG"), none = ScData.FreeSubSys("SCMODFLAG");
			// VKEY drives IsModuleRefSyntaxEnforced and PRDB drives IsPropertyDatabaseLinkEnabled;
			// 'T' turns a flag on and 'F' leaves it off.
			TestDb.Exec("insert into SCMODFLAG (SUBSYS, MODFLAGID, FLAGOPTIONVALUE) values (@p0, 'VKEY', 'T'), (@p0, 'PRDB', 'F')", subSys);
			using (var session = TestDb.Session())
			{
				Assert.True(ModuleFlagManager.IsModuleRefSyntaxEnforced(session, subSys));
				Assert.False(ModuleFlagManager.IsPropertyDatabaseLinkEnabled(session, subSys));
				// A code with no flag row is not enforced.
				Assert.False(ModuleFlagManager.IsModuleRefSyntaxEnforced(session, none));
				TestDb.Exec("update SCMODFLAG set FLAGOPTIONVALUE = 'F' where SUBSYS = @p0 and MODFLAGID = 'VKEY'", subSys);
				// The update is not seen: the cached 'T' is still returned.
				Assert.True(ModuleFlagManager.IsModuleRefSyntaxEnforced(session, subSys));
				// A session under a second alias has its own cache entry, so it reads the updated
				// 'F'.
				using (var other = new GALRENO.Persistence.PersistenceSession(TestDb.Alias + "2"))
					Assert.False(ModuleFlagManager.IsModuleRefSyntaxEnforced(other, subSys));
				// GetModuleFlagFromDb goes to the table, past the cache.
				Assert.Equal("F", ModuleFlagManager.GetModuleFlagFromDb(session, subSys, "VKEY").FlagOptionValue);
				// Removing the entry for this alias, code and flag makes the next read see 'F'.
				ModuleFlagManager.RemoveModuleFlagFromCache(TestDb.Alias, subSys, "VKEY");
				Assert.False(ModuleFlagManager.IsModuleRefSyntaxEnforced(session, subSys));
			}
		}

		[Fact]
		public void ModuleLicenceIsReadAndCachedAndMissingOneIsRefused()
		{
			string subSys = ScData.FreeSubSys("SCMLICENCE");
			TestDb.Exec("insert into SCMLICENCE (SUBSYS, LICENCESTRING, NUMBEROFUSERS, MODULELEVEL) values (@p0, 'LIC', 5, 'FULL')", subSys);
			using (var session = TestDb.Session())
			{
				// The licence is expected to be cached, so a second call returns the same object;
				// an unused code throws.
				ModuleLicence licence = ModuleLicenceCache.GetModuleLicence(subSys, session);
				Assert.Equal(subSys, licence.ModuleCode);
				Assert.Equal("LIC", licence.LicenceString);
				Assert.Equal(5m, licence.NumberOfUsers.Value);
				Assert.Same(licence, ModuleLicenceCache.GetModuleLicence(subSys, session));
				Assert.Throws<UniformException>(() => ModuleLicenceCache.GetModuleLicence(ScData.FreeSubSys("SCMLICENCE"), session));
			}
		}

		[Fact]
		public void UsersComeWithTheirOfficerRolesAndLoggedInCounts()
		{
			string officer = TestDb.Unique("O");
			TestDb.Exec("insert into CNOFFICER (OFFCODE, SURNAME) values (@p0, 'Smith')", officer);
			// This home module is held by no SCLOGIN row, so its logged-in count starts at 0.
			string home = ScData.FreeSubSys("SCLOGIN", "HOMEMODULE");
			string name = ScData.NewUser("pw", home, officer);
			TestDb.Exec("insert into SCUSERROLE (USERNAME, ROLENAME) values (@p0, 'ADMIN'), (@p0, 'CLERK')", name);
			using (var session = TestDb.Session())
			{
				// Both lookups are expected to carry the CNOFFICER row named by the user's
				// OFFCODE.
				UniformUser user = UserHelper.GetUserByName(name, session);
				Assert.Equal(home, user.HomeModule);
				Assert.Equal("Smith", user.Officer.Surname);
				UniformUser byNum = UserHelper.GetUserByUserNum((int)user.UserNum, session);
				Assert.Equal(name, byNum.Name);
				Assert.Equal(officer, byNum.Officer.OfficerCode);
				// An unknown name gives null rather than throwing, unlike the module and licence
				// lookups.
				Assert.Null(UserHelper.GetUserByName(TestDb.Unique("NOUSER"), session));
				// Roles come in no set order, so they are sorted before comparing.
				Assert.Equal(new[] { "ADMIN", "CLERK" }, UserHelper.GetUserRoles(user, session).Select(r => r.RoleName).OrderBy(r => r).ToArray());

				// The total is taken first because other logins may already count; only the rise
				// of one is asserted.
				int total = UserHelper.GetTotalLoggedInUserCount(session);
				Assert.Equal(0, UserHelper.GetLoggedInModuleUserCount(home, session));
				TestDb.Exec("insert into SCLOGIN (USERNAME, LOGONDATETIME, HOMEMODULE) values (@p0, now(), @p1)", name, home);
				Assert.Equal(1, UserHelper.GetLoggedInModuleUserCount(home, session));
				Assert.Equal(total + 1, UserHelper.GetTotalLoggedInUserCount(session));
				// The login row is removed so that later counts for this database are not raised
				// by one.
				TestDb.Exec("delete from SCLOGIN where USERNAME = @p0", name);
			}
		}
	}
}
