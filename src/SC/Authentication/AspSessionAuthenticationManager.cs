namespace GALRENO.CentralServices.SC.Authentication
{
    using System.Web;
    using System.Web.SessionState;
    using GALRENO.UniformAppServices;

    /// <summary>
    /// Keeps credentials in the ASP.NET session under CREDENTIALS_ASPSESSION_KEY so they carry
    /// across requests.
    /// </summary>
    public class AspSessionAuthenticationManager : UniformAuthenticationManager
    {
        public const string CREDENTIALS_ASPSESSION_KEY = "UFWEB_UserCredentials";

        #region Private member fields
        private HttpContext m_currentHttpContext;
        #endregion

        public AspSessionAuthenticationManager()
            : base()
        {
            // HttpContext.Current is captured once here. If the instance is built outside a
            // request it is null, and the session methods then throw.
            m_currentHttpContext = HttpContext.Current;
        }

        #region public routines
        public void LoadCredentialsFromHttpContext()
        {
            if (m_currentHttpContext == null)
            {
                throw new UniformException("Cannot load authentication credentials for the current session as the HttpContext is unavailable.  Ensure that this is an ASP.Net application and that the Session and/or Application is not unloading.");
            }
            else if (m_currentHttpContext.Session != null)
            {
                // A missing key gives null credentials. When there is no session at all, the
                // current credentials stay unchanged.
                AuthenticationCredentials credentials = RetrieveCredentialsFromAspSession();
                // The base setter is called directly so the value just read is not written back to
                // the session.
                base.SetAuthenticationCredentials(credentials);
            }
        }

        /// <summary>
        /// Credentials come from the caller, and the base setter stores them without writing to the
        /// session. LogoutFromUniform then clears them through the override, which nulls the
        /// session key when the instance has a context.
        /// </summary>
        public void LogoutUserOnAspSessionEnd(AuthenticationCredentials credentials)
        {
            // Set user context to that provided by Session decorator
            // calling LogoutFromUniform with this instance AM
            base.SetAuthenticationCredentials(credentials);
            LogoutFromUniform(LogoutLogType.SessionExpired);
        }

        #endregion

        #region private routines

        /// <summary>
        /// Uses the ASP.NET session id instead of the instance counter, so every instance in one
        /// session gets the same id, e.g. "DB1-USER-ASPSESSID:&lt;session id&gt;".
        /// </summary>
        public override string UniqueContextID
        {
            get
            {
                if (CredentialsExist())
                {
                    return CurrentCredentials.DatabaseID + "-"
                        + CurrentCredentials.CurrentUniformUser.Name + "-"
                        + currentAspSessionID;
                }
                else
                {
                    return "NO_UNIFORM_USER" + "-"
                        + currentAspSessionID;
                }
            }
        }

        // Override SetAuthenticationCredentials() so each time credentials are set,
        //the changes are persisted to the HttpContext.Session
        protected override void SetAuthenticationCredentials(AuthenticationCredentials authCred)
        {
            base.SetAuthenticationCredentials(authCred);
            persistCredentialsToAspSession();
        }

        public override void ClearAuthenticationCredentials()
        {
            base.ClearAuthenticationCredentials();
            removeCredentialsFromAspSession();
        }

        private void persistCredentialsToAspSession()
        {
            if (m_currentHttpContext != null)
            {
                m_currentHttpContext.Session[CREDENTIALS_ASPSESSION_KEY] = CurrentCredentials;
            }
            else
            {
                throw new UniformException("Cannot persist authentication credentials to the current session as the HttpContext is unavailable.  Ensure that this is an ASP.Net application and that the Session and/or Application is not unloading.");
            }
        }
        public AuthenticationCredentials RetrieveCredentialsFromAspSession()
        {
            if (m_currentHttpContext != null)
            {
                // The as-cast gives null when the key is missing or holds another type.
                AuthenticationCredentials credentials = m_currentHttpContext.Session[CREDENTIALS_ASPSESSION_KEY] as AuthenticationCredentials;

                return credentials;
            }
            else
            {
                throw new UniformException("Cannot retrieve authentication credentials for the current session as the HttpContext is unavailable.  Ensure that this is an ASP.Net application and that the Session and/or Application is not unloading.");
            }
        }
        private void removeCredentialsFromAspSession()
        {
            // By setting the value of the Session key to null, no user credentials will
            // be retrieved the next time the application is called. At the session's end there
            // is no current context, and nothing to remove.
            if (m_currentHttpContext != null)
            {
                m_currentHttpContext.Session[CREDENTIALS_ASPSESSION_KEY] = null;
            }
        }
        private string currentAspSessionID
        {
            get
            {
                if (m_currentHttpContext != null)
                {
                    return "ASPSESSID:" + m_currentHttpContext.Session.SessionID;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
    }

}
