// Login sessions through LoginEngine (the licence check stays in force and refuses).
using System;
using GALRENO.CentralServices.SC;
using GALRENO.UniformAppServices;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class LoginEngineTests
	{
		/// <summary>
		/// Gives null when the user has no SCLOGIN row, which is how the tests see that no login is
		/// recorded.
		/// </summary>
		static DateTime? LogonTime(string name)
		{
			return (DateTime?)TestDb.Scalar("select LOGONDATETIME from SCLOGIN where USERNAME = @p0", name);
		}

		[Fact]
		public void CredentialsAreVerifiedAgainstTheStoredPassword()
		{
			string name = ScData.NewUser("secret"), noPassword = ScData.NewUser(null);
			using (var engine = new LoginEngine(TestDb.Alias))
			{
				Assert.Equal(name, engine.VerifyUserCredentials(name, "secret").Name);
				// A wrong, empty or null password is refused. An unknown user is refused with a
				// different message.
				Assert.Equal("Invalid password.", Assert.Throws<LoginException>(() => engine.VerifyUserCredentials(name, "wrong")).Message);
				Assert.Throws<LoginException>(() => engine.VerifyUserCredentials(name, ""));
				Assert.Throws<LoginException>(() => engine.VerifyUserCredentials(name, null));
				Assert.Equal("Invalid username.", Assert.Throws<LoginException>(() => engine.VerifyUserCredentials(TestDb.Unique("NOUSER"), "secret")).Message);
				// A user stored with a null password accepts an empty or null password and refuses
				// any other.
				Assert.Equal(noPassword, engine.VerifyUserCredentials(noPassword, "").Name);
				Assert.Equal(noPassword, engine.VerifyUserCredentials(noPassword, null).Name);
				Assert.Throws<LoginException>(() => engine.VerifyUserCredentials(noPassword, "any"));
			}
		}

		[Fact]
		public void LoginCheckingLicencesIsRefusedBySiteLicence()
		{
			TestDb.EnsureSite();
			string name = ScData.NewUser("pw");
			using (var engine = new LoginEngine(TestDb.Alias))
			{
				// With the licence check requested, both plain and forced login throw, and no
				// login row is written.
				var ex = Assert.Throws<UniformException>(() => engine.LoginToUniform(name, "pw", true));
				Assert.Equal("UNI-form site licence or check string is invalid.", ex.Message);
				Assert.Throws<UniformException>(() => engine.ForcedLoginToUniform(name, "pw", true));
				Assert.Null(LogonTime(name));
			}
		}

		[Fact]
		public void LoginWritesOneRecordPerUserAndForcedLoginOverridesIt()
		{
			string home = ScData.FreeSubSys("SCLOGIN", "HOMEMODULE");
			string name = ScData.NewUser("pw", home, null, "T");
			using (var engine = new LoginEngine(TestDb.Alias))
			{
				UniformUser first = engine.LoginToUniform(name, "pw", false);
				// A plain login writes LOGONDATETIME within a second of the returned user's
				// LogonTime, along with the SPATIAL flag and the home module.
				Assert.True(Math.Abs((LogonTime(name).Value - first.LogonTime.Value).TotalSeconds) < 1);
				Assert.Equal("Y", TestDb.Scalar("select SPATIAL from SCLOGIN where USERNAME = @p0", name));
				Assert.Equal(home, TestDb.Scalar("select HOMEMODULE from SCLOGIN where USERNAME = @p0", name));
				Assert.Equal(UserLoginRecordMatchStatus.ValidMatch, engine.ValidateLoginRecordForUser(first));
				// A second plain login while the user's row exists is refused.
				Assert.Throws<LoginException>(() => engine.LoginToUniform(name, "pw", false));

				TestDb.Exec("update SCLOGIN set LOGONDATETIME = LOGONDATETIME - interval '1 hour' where USERNAME = @p0", name);
				// Moving the stored time away from the user's LogonTime makes the record a
				// mismatch. Forced login then overwrites the row, and there is still only one.
				Assert.Equal(UserLoginRecordMatchStatus.LogonTimeMismatch, engine.ValidateLoginRecordForUser(first));
				UniformUser forced = engine.ForcedLoginToUniform(name, "pw", false);
				Assert.Equal(UserLoginRecordMatchStatus.ValidMatch, engine.ValidateLoginRecordForUser(forced));
				Assert.Equal(1L, TestDb.Scalar("select count(*) from SCLOGIN where USERNAME = @p0", name));

				TestDb.Exec("delete from SCLOGIN where USERNAME = @p0", name);
				// With the row gone, the record is reported missing, and forced login creates a
				// new row.
				Assert.Equal(UserLoginRecordMatchStatus.LoginRecordMissing, engine.ValidateLoginRecordForUser(forced));
				UniformUser created = engine.ForcedLoginToUniform(name, "pw", false);
				Assert.Equal(UserLoginRecordMatchStatus.ValidMatch, engine.ValidateLoginRecordForUser(created));
				TestDb.Exec("delete from SCLOGIN where USERNAME = @p0", name);
			}
		}

		[Fact]
		public void LogoutOfAMatchingLoginDeletesItAndLogsTheLogoutType()
		{
			TestDb.EnsureSite();
			string name = ScData.NewUser("pw");
			var types = new[] { LogoutLogType.UserLogout, LogoutLogType.SessionExpired, LogoutLogType.SystemFailure, LogoutLogType.TerminatedByAdmin };
			using (var engine = new LoginEngine(TestDb.Alias))
			{
				foreach (LogoutLogType type in types)
				{
					UniformUser user = engine.LoginToUniform(name, "pw", false);
					engine.LogoutFromUniform(user, type);
					Assert.Null(LogonTime(name));
				}
				// One log row per logout, in order: the four types are logged as C, T, E and X.
				// string.Concat turns a null aggregate into an empty string.
				Assert.Equal("CTEX", string.Concat(TestDb.Scalar("select string_agg(LOGTYPE, '' order by CREATEDATE) from SCLOGINLOG where USERNAME = @p0", name)));
				// Each log row has its own KEYVAL and keeps the logon time of the login it ended.
				Assert.Equal(4L, TestDb.Scalar("select count(distinct KEYVAL) from SCLOGINLOG where USERNAME = @p0 and LOGONDATETIME is not null", name));

				// A login record of another session is left alone and nothing is logged.
				UniformUser stale = engine.LoginToUniform(name, "pw", false);
				// Shifting the stored time makes it differ from stale's LogonTime, so the record
				// counts as another session's.
				TestDb.Exec("update SCLOGIN set LOGONDATETIME = LOGONDATETIME - interval '1 hour' where USERNAME = @p0", name);
				engine.LogoutFromUniform(stale, LogoutLogType.UserLogout);
				Assert.NotNull(LogonTime(name));
				Assert.Equal(4L, TestDb.Scalar("select count(*) from SCLOGINLOG where USERNAME = @p0", name));
				TestDb.Exec("delete from SCLOGIN where USERNAME = @p0", name);
			}
		}
	}
}
