// Authentication managers over LoginEngine; credentials kept in the ASP.NET session (System.Web under Mono).
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.SessionState;
using GALRENO.CentralServices.SC;
using GALRENO.CentralServices.SC.Authentication;
using GALRENO.UniformAppServices;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>
	/// Exercises UniformAuthenticationManager and AspSessionAuthenticationManager against the test
	/// database. A validate-only login keeps credentials without leaving an SCLOGIN row, a full
	/// login is refused by the licence check, and login validity is read from the SCLOGIN record.
	/// HostManager and LoggedIn play the host that performs the full login through LoginEngine and
	/// passes the credentials in. NewContext builds a request with an in-process session, and
	/// HttpContext.Current must be set to it before the ASP.NET manager is used and cleared
	/// afterwards.
	/// </summary>
	public class AuthenticationManagerTests
	{
		/// <summary>A host that hands the manager the credentials of a login it made itself.</summary>
		class HostManager : UniformAuthenticationManager
		{
			/// <summary>
			/// Exposes the protected setter so tests can install credentials from a login made
			/// outside the manager.
			/// </summary>
			public void Use(AuthenticationCredentials credentials) { SetAuthenticationCredentials(credentials); }
		}

		/// <summary>A login without the licence check (the host's part), as credentials.</summary>
		static AuthenticationCredentials LoggedIn(string name)
		{
			// The engine is disposed on return; the credentials keep the logged-in user and the
			// database alias.
			using (var engine = new LoginEngine(TestDb.Alias))
				return new AuthenticationCredentials(engine.LoginToUniform(name, "pw", false), TestDb.Alias);
		}

		/// <summary>
		/// The host's part: a request's HttpContext with a session. Under Mono, System.Web's runtime, when it first starts
		/// outside a web host, hands ConfigurationManager over to the web configuration system, which finds no application
		/// configuration there (appSettings empty, or a NullReferenceException inside a request) for the rest of the
		/// process; the application's own configuration (the database aliases) is handed back, as a host would keep it.
		/// </summary>
		static HttpContext NewContext(string sessionId)
		{
			// configSystem is a private static of ConfigurationManager; if it is absent, the swap
			// is skipped and the runtime's takeover stands.
			FieldInfo system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
			object own = system == null ? null : system.GetValue(null);
			// Runs HttpRuntime's static constructor now, so its replacement of the configuration
			// system happens here and the next lines can undo it.
			RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
			if (system != null)
				system.SetValue(null, own);
			var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
			// The session id given here is what UniqueContextID reports for the ASP.NET manager;
			// the timeout and modes are fixed values.
			SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(sessionId,
				new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			return context;
		}

		[Fact]
		public void ValidateOnlyLoginKeepsCredentialsAndFullLoginIsRefusedByLicence()
		{
			TestDb.EnsureSite();
			string name = ScData.NewUser("pw");
			var manager = new UniformAuthenticationManager();
			// The final true makes this a validate-only login, which succeeds without the licence
			// check; the SCLOGIN check below shows no row is left.
			LoginResponse response = manager.LoginToUniform(TestDb.Alias, name, "pw", false, true);
			Assert.True(response.LogonSuccessful);
			Assert.StartsWith("Login succeeded at ", response.Message);
			Assert.Equal(name, manager.CurrentUniformUser.Name);
			Assert.Equal(TestDb.Alias, manager.CurrentCredentials.DatabaseID);
			// The context id has the form alias-user-CTXID:n and stays the same on repeated reads.
			Assert.Matches("^" + TestDb.Alias + "-" + name + @"-CTXID:\d+$", manager.UniqueContextID);
			Assert.Equal(manager.UniqueContextID, manager.UniqueContextID);

			var other = new UniformAuthenticationManager();
			// Without credentials the prefix is NO_UNIFORM_USER, and each manager gets its own
			// number.
			Assert.Matches(@"^NO_UNIFORM_USER-CTXID:\d+$", other.UniqueContextID);
			Assert.NotEqual(manager.UniqueContextID.Split(':')[1], other.UniqueContextID.Split(':')[1]);
			response = other.LoginToUniform(TestDb.Alias, name, "wrong", false);
			Assert.False(response.LogonSuccessful);
			Assert.Equal("Invalid password.", response.Message);
			// A wrong password leaves the manager without credentials.
			Assert.False(other.CredentialsExist());

			// Without the validate-only flag the login reaches the licence check, which fails on
			// this database; passing the flag as false fails the same way.
			var ex = Assert.Throws<UniformException>(() => other.LoginToUniform(TestDb.Alias, name, "pw", false));
			Assert.Equal("UNI-form site licence or check string is invalid.", ex.Message);
			Assert.Throws<UniformException>(() => other.LoginToUniform(TestDb.Alias, name, "pw", true, false));
			Assert.Null(TestDb.Scalar("select USERNAME from SCLOGIN where USERNAME = @p0", name));
			Assert.Throws<ArgumentException>(() => other.LoginToUniform("NOSUCHALIAS", name, "pw", false));
			Assert.Throws<ArgumentNullException>(() => other.LoginToUniform("", name, "pw", false));
		}

		[Fact]
		public void LoginValidityIsCheckedAgainstTheLoginRecordAndLogoutEndsIt()
		{
			TestDb.EnsureSite();
			string name = ScData.NewUser("pw");
			var manager = new HostManager();
			Assert.False(manager.UniformDatabaseLoginIsValid());
			Assert.Throws<UniformSecurityException>(() => manager.EnforceUniqueUniformDatabaseLogin());

			manager.Use(LoggedIn(name));
			Assert.True(manager.UniformDatabaseLoginIsValid());
			manager.EnforceUniqueUniformDatabaseLogin();
			// Shifting the stored logon time makes it differ from the time in the credentials,
			// which enforcement reports as overridden.
			TestDb.Exec("update SCLOGIN set LOGONDATETIME = LOGONDATETIME - interval '1 hour' where USERNAME = @p0", name);
			Assert.False(manager.UniformDatabaseLoginIsValid());
			Assert.True(manager.CredentialsExist());
			// A failed enforcement clears the credentials, so CredentialsExist is false
			// afterwards.
			Assert.Contains("overridden", Assert.Throws<UniformSecurityException>(() => manager.EnforceUniqueUniformDatabaseLogin()).Message);
			Assert.False(manager.CredentialsExist());

			// The old row is removed so LoggedIn writes a fresh one; deleting that row too leaves
			// the credentials without a record, reported as timed-out.
			TestDb.Exec("delete from SCLOGIN where USERNAME = @p0", name);
			manager.Use(LoggedIn(name));
			TestDb.Exec("delete from SCLOGIN where USERNAME = @p0", name);
			Assert.False(manager.UniformDatabaseLoginIsValid());
			Assert.Contains("timed-out", Assert.Throws<UniformSecurityException>(() => manager.EnforceUniqueUniformDatabaseLogin()).Message);
			Assert.False(manager.CredentialsExist());

			manager.Use(LoggedIn(name));
			// Logout removes the SCLOGIN row and logs type C; the session-end logout at the end
			// logs T.
			manager.LogoutFromUniform(LogoutLogType.UserLogout);
			Assert.False(manager.CredentialsExist());
			Assert.Null(TestDb.Scalar("select USERNAME from SCLOGIN where USERNAME = @p0", name));
			Assert.Equal("C", TestDb.Scalar("select LOGTYPE from SCLOGINLOG where USERNAME = @p0", name));
		}

		[Fact]
		public void AspSessionKeepsTheCredentialsOfTheSession()
		{
			TestDb.EnsureSite();
			string name = ScData.NewUser("pw");
			HttpContext context = NewContext("S" + name);
			// The ASP.NET manager reaches the session through HttpContext.Current; the finally
			// block clears it so later tests run outside a request.
			HttpContext.Current = context;
			try
			{
				var manager = new AspSessionAuthenticationManager();
				Assert.True(manager.LoginToUniform(TestDb.Alias, name, "pw", false, true).LogonSuccessful);
				// The session holds the same credentials object the manager exposes.
				Assert.Same(manager.CurrentCredentials, context.Session[AspSessionAuthenticationManager.CREDENTIALS_ASPSESSION_KEY]);

				var next = new AspSessionAuthenticationManager();
				Assert.Equal("NO_UNIFORM_USER-ASPSESSID:S" + name, next.UniqueContextID);
				// A second manager in the same session picks up the credentials only when told to
				// load them; until then its id names no user.
				next.LoadCredentialsFromHttpContext();
				Assert.Equal(name, next.CurrentUniformUser.Name);
				Assert.Equal(TestDb.Alias + "-" + name + "-ASPSESSID:S" + name, next.UniqueContextID);
				Assert.Equal(manager.UniqueContextID, next.UniqueContextID);

				// Clearing through one manager removes the session entry, so the other finds
				// nothing on its next load.
				next.ClearAuthenticationCredentials();
				Assert.Null(context.Session[AspSessionAuthenticationManager.CREDENTIALS_ASPSESSION_KEY]);
				manager.LoadCredentialsFromHttpContext();
				Assert.False(manager.CredentialsExist());
			}
			finally
			{
				HttpContext.Current = null;
			}
			var outside = new AspSessionAuthenticationManager();
			// Outside a request, loading and logging in both throw UniformException.
			Assert.Throws<UniformException>(() => outside.LoadCredentialsFromHttpContext());
			Assert.Throws<UniformException>(() => outside.LoginToUniform(TestDb.Alias, name, "pw", false, true));

			// The session's end, where there is no current request, logs the user out with the credentials it kept.
			outside.LogoutUserOnAspSessionEnd(LoggedIn(name));
			Assert.Null(TestDb.Scalar("select USERNAME from SCLOGIN where USERNAME = @p0", name));
			Assert.Equal("T", TestDb.Scalar("select LOGTYPE from SCLOGINLOG where USERNAME = @p0", name));
		}
	}
}
