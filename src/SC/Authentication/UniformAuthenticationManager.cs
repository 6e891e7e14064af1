/*
 * Keeps one set of authentication credentials per instance and checks them against the login
 * records LoginEngine holds for the credentials' database. A login call builds the credentials and
 * stores them through the virtual setter. Later calls either test or enforce that the stored login
 * still matches the database record, and logout informs the engine before clearing. A process-wide
 * counter gives each instance a lazily assigned context number used in UniqueContextID. Every
 * change to the credentials passes through the virtual set and clear members, so a subclass can
 * mirror that state elsewhere.
 */
namespace GALRENO.CentralServices.SC.Authentication
{
    using GALRENO.UniformAppServices;
    using GALRENO.UniformAppServices.DbConnection;

    public class UniformAuthenticationManager
    {
        #region Private member fields

        /// <summary>
        /// Shared by all instances and changed only under m_contextIdCounterLock; it wraps from
        /// int.MaxValue back to 0.
        /// </summary>
        private static int m_iContextIdCounter = 0;
        private static readonly object m_contextIdCounterLock = new object();
        /// <summary>
        /// This instance's number, taken from the shared counter the first time contextCounterVal
        /// is read and then kept for the life of the instance.
        /// </summary>
        private int m_iContextId;
        private bool m_bContextIdSet = false;

        /// <summary>
        /// Null means not logged in; CredentialsExist and every check below test this field.
        /// </summary>
        private AuthenticationCredentials m_userCredentials = null;
        #endregion


        #region Authentication routines
        /// <summary>
        /// Virtual so a subclass can decide what counts as logged in; every login check below
        /// starts from it.
        /// </summary>
        public virtual bool CredentialsExist()
        {
            if (m_userCredentials == null)
            {
                return false;
            }
            return true;
        }

        public bool UniformDatabaseLoginIsValid()
        {
            if (!CredentialsExist())
            {
                return false;
            }

            using (LoginEngine le = new LoginEngine(CurrentCredentials.DatabaseID))
            {
                // Any status other than a missing record or a logon time mismatch, including
                // ValidMatch, counts as valid.
                UserLoginRecordMatchStatus loginMatch = le.ValidateLoginRecordForUser(CurrentUniformUser);
                if (loginMatch == UserLoginRecordMatchStatus.LoginRecordMissing
                    || loginMatch == UserLoginRecordMatchStatus.LogonTimeMismatch)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This method checks to ensure that a valid Uniform login exists for the current user
        /// based upon the credentials stored in the AuthenticationManager instance (in the http.session).
        /// If an invalid or over-ridden login exists, this method throws UniformSecurity exceptions to be
        /// handled by the calling code.
        /// </summary>
        public void EnforceUniqueUniformDatabaseLogin()
        {
            //check for logonime in local state
            if (!CredentialsExist())
            {
                throw new UniformSecurityException("There are no UNI-form authentication credentials available for this session.  Credentials must be initialized by a successful login to UNI-form.");
            }

            using (LoginEngine le = new LoginEngine(CurrentCredentials.DatabaseID))
            {
                //check for a valid logon time match
                UserLoginRecordMatchStatus loginMatch = le.ValidateLoginRecordForUser(CurrentUniformUser);
                if (loginMatch == UserLoginRecordMatchStatus.LoginRecordMissing
                    || loginMatch == UserLoginRecordMatchStatus.LogonTimeMismatch)
                {
                    // Credentials are cleared before the throw below, so after either failure
                    // CredentialsExist is false and the user must log in again. Because the clear
                    // method is virtual, a subclass also drops any copy it persisted.
                    ClearAuthenticationCredentials();
                }

                switch (loginMatch)
                {
                    //case 1: session timeout; db purged sessions bc of idleness
                    case UserLoginRecordMatchStatus.LoginRecordMissing:
                        throw new UniformSecurityException("Your previous UNI-form session has been either timed-out or terminated by the system.   You must login to UNI-form again to continue.");
                    //case 2: purposeful logout from UNI-form or another login has stolen this user's record
                    case UserLoginRecordMatchStatus.LogonTimeMismatch:
                        throw new UniformSecurityException("Another UNI-form session using the same user credentials has overridden your login session.  Your previous session has been terminated and you must login to UNI-form again to continue.");
                    case UserLoginRecordMatchStatus.ValidMatch:
                        break;
                    default:
                        break;
                }
            }
        }

        public AuthenticationCredentials CurrentCredentials
        {
            get { return m_userCredentials; }
        }
        public UniformUser CurrentUniformUser
        {
            get
            {
                // Returns null when not logged in, but when credentials exist without a user, the
                // credentials' getter throws instead.
                if (CurrentCredentials == null)
                {
                    return null;
                }
                else
                {
                    return m_userCredentials.CurrentUniformUser;
                }
            }
        }

        public virtual string UniqueContextID
        {
            get
            {
                if (CredentialsExist())
                {
                    // Example: alias "DB1", user "ADMIN" and first context number 1 give
                    // "DB1-ADMIN-CTXID:1".
                    return m_userCredentials.DatabaseID + "-"
                        + m_userCredentials.CurrentUniformUser.Name + "-"
                        + contextCounterVal;
                }
                else
                {
                    return "NO_UNIFORM_USER" + "-"
                        + contextCounterVal;
                }
            }
        }
        private string contextCounterVal
        {
            get
            {
                // The lock makes the increment and the read one step, so two instances reading at
                // the same time get different numbers until the counter wraps.
                if (!m_bContextIdSet)
                {
                    lock (m_contextIdCounterLock)
                    {
                        incrementContextCounter();
                        m_iContextId = m_iContextIdCounter;
                    }
                    m_bContextIdSet = true;
                }

                return "CTXID:" + m_iContextId.ToString();
            }
        }
        private void incrementContextCounter()
        {
            // Resetting to 0 prevents overflow; after a wrap the next instance gets 0, and numbers
            // can repeat.
            if (m_iContextIdCounter == int.MaxValue)
            {
                m_iContextIdCounter = 0;
            }
            else
            {
                m_iContextIdCounter++;
            }
        }

        public LoginResponse LoginToUniform(string strDatabaseID, string strUserName, string strPassword, bool bOverrideExistingLogin)
        {
            // This overload makes a full login (bValidateOnly = false), overriding an existing
            // login when bOverrideExistingLogin is set.
            return LoginToUniform(strDatabaseID, strUserName, strPassword, bOverrideExistingLogin, false);
        }
        public LoginResponse LoginToUniform(string strDatabaseID, string strUserName, string strPassword, bool bOverrideExistingLogin, bool bValidateOnly)
        {
            // A null or empty alias throws ArgumentNullException and an unknown alias throws
            // ArgumentException, both before any engine is created.
            if (strDatabaseID == null || strDatabaseID == "")
            {
                throw new System.ArgumentNullException("strDatabaseID", "A database alias id must be supplied.");
            }

            if (!(DatabaseAliasHelper.IsValidDatabaseID(strDatabaseID)))
            {
                throw new System.ArgumentException("The specified database alias ID is invalid.", "strDatabaseID");
            }

            // LoginResponse is filled field by field without construction, so each path below must
            // set both fields before it is returned.
            LoginResponse uiLoginResponse;

            try
            {
                UniformUser loggedInUser;

                using (LoginEngine le = new LoginEngine(strDatabaseID))
                {
                    // Validate-only checks the user name and password, override forces a login
                    // over an existing one, and otherwise a normal login is made. All three paths
                    // then store credentials in the same way.
                    if (bValidateOnly)
                    {
                        loggedInUser = le.VerifyUserCredentials(strUserName, strPassword);
                    }
                    else if (bOverrideExistingLogin)
                    {
                        loggedInUser = le.ForcedLoginToUniform(strUserName, strPassword, true);
                    }
                    else
                    {
                        loggedInUser = le.LoginToUniform(strUserName, strPassword, true);
                    }
                }

                AuthenticationCredentials credentials = new AuthenticationCredentials(loggedInUser, strDatabaseID);
                // Goes through the virtual setter, so a subclass override also persists the new
                // credentials.
                SetAuthenticationCredentials(credentials);

                uiLoginResponse.LogonSuccessful = true;
                uiLoginResponse.Message = "Login succeeded at " + loggedInUser.LogonTime.ToString() + ".";
            }
            catch (LoginException loginException)
            {
                uiLoginResponse.LogonSuccessful = false;
                uiLoginResponse.Message = loginException.Message;
            }

            return uiLoginResponse;
        }
        public void LogoutFromUniform(LogoutLogType logoutLogType)
        {
            if (CredentialsExist())
            {
                // The engine records the logout first; credentials are cleared only if that call
                // returns, so a failure leaves them in place.
                using (LoginEngine le = new LoginEngine(CurrentCredentials.DatabaseID))
                {
                    le.LogoutFromUniform(CurrentUniformUser, logoutLogType);
                    ClearAuthenticationCredentials();
                }
            }
        }
        /// <summary>
        /// All credential changes in this class go through this method and the setter below, which
        /// is what lets a subclass keep a mirrored copy in step.
        /// </summary>
        public virtual void ClearAuthenticationCredentials()
        {
            m_userCredentials = null;
        }
        protected virtual void SetAuthenticationCredentials(AuthenticationCredentials authCred)
        {
            m_userCredentials = authCred;
        }
        #endregion
    }
}
