/*
 * Authenticates users against SCUSER and tracks each session as a row in SCLOGIN, writing an audit
 * record when a session ends. A login runs VerifyUserCredentials first. It then optionally runs
 * the site and module licence and seat checks. Finally it writes or overrides the user's SCLOGIN
 * row inside a transaction on the engine's PersistenceSession. The LogonTime stamped on the
 * UniformUser at login acts as the session token. ValidateLoginRecordForUser and logout compare
 * it, to within one second, with the stored row, so callers must pass back a user carrying that
 * same LogonTime. The session lives as long as the engine and is disposed with it.
 */
using System;
using GALRENO.Persistence;
using GALRENO.UniformAppServices;
using GALRENO.UniformAppServices.Cryptography;

namespace GALRENO.CentralServices.SC
{


    public class LoginEngine : IDisposable
    {
        /// <summary>
        /// The session every query and transaction in this class runs on; Dispose disposes it even
        /// when the caller supplied it.
        /// </summary>
        private PersistenceSession m_session;
        /// <summary>
        /// Set once disposal has run, so repeated Dispose calls do nothing further.
        /// </summary>
        private bool m_bDisposed = false;

        #region constructors and destructor

        /// <summary>
        /// Opens a new PersistenceSession for the given database ID, owned by this engine.
        /// </summary>
        public LoginEngine(string strDatabaseID)
        {
            m_session = new PersistenceSession(strDatabaseID);
        }

        /// <summary>
        /// Uses a caller-supplied session, which Dispose will still dispose, so the caller should
        /// not keep using it after disposing the engine.
        /// </summary>
        public LoginEngine(PersistenceSession session)
        {
            m_session = session;
        }

        /// <summary>
        /// The finalizer passes false so the session, a managed object that may already have been
        /// finalized, is left untouched.
        /// </summary>
        ~LoginEngine()
        {
            InternalDispose ( false );
        } 
        
        public void Dispose ()
        {
            InternalDispose ( true );

            // Once the session is released explicitly the finalizer has nothing left to do, so it
            // is skipped.
            GC.SuppressFinalize ( this );
        }

        protected void InternalDispose ( bool disposing )
        {
            if ( ! m_bDisposed ) 
            {
                if ( disposing ) 
                {
                    m_session.Dispose();
                }
            }

            m_bDisposed = true;
        }

        #endregion

        /// <summary>
        /// Returns the user when the encrypted form of the given password equals the stored
        /// Password, and otherwise throws LoginException. A null or empty password passes only when
        /// the stored Password is null. The user lookup matches USERNAME exactly through
        /// UserHelper.
        /// </summary>
        public UniformUser VerifyUserCredentials( string strUserName, string strPassword)
        {
            // Call service function.
            UniformUser user = UserHelper.GetUserByName( strUserName , m_session );
            
            // Has the use exist?
            if ( user == null ) 
            {
                // Thrown before the try block, so an unknown user name is not written to the error
                // log.
                throw new LoginException( "Invalid username." );
            }

            // Is the password null or empty? If the user object's password is not NULL and the
            // required password is, then an exception is thrown. Otherwise, the verification is done.
            // A failed attempt is logged before the exception is rethrown.
            try
            {
                bool bCheckPassword = true;
                if ( strPassword == null || strPassword == "" ) 
                {
                    if ( user.Password != null ) 
                    {
                        throw new LoginException( "Invalid password." );
                    }
                    else 
                    {
                        // With no stored and no supplied password the account is accepted without
                        // any encryption or comparison.
                        bCheckPassword = false;
                    }
                }

                if ( bCheckPassword ) 
                {
                    string strEncryptedPassword = encryptPassword( strPassword );
                    // Passwords are compared only in encrypted form, so encryptPassword must
                    // produce exactly the stored format.
                    if ( strEncryptedPassword != user.Password ) 
                    {
                        throw new LoginException( "Invalid password." );
                    }
                }
            }
            catch
            {
                LogService.ProcessScopedLog.Error("DB username= "+user.Name);
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }			
            return user;
        }

        /// <summary>
        /// Same as LoginToUniform, except that an existing SCLOGIN row for the user is overwritten
        /// instead of causing a LoginException.
        /// </summary>
        public UniformUser ForcedLoginToUniform( string strUserName, string strPassword, bool bCheckLicences )
        {
            return loginToUniform ( strUserName, strPassword, bCheckLicences, true );
        }

        /// <summary>
        /// Normal login: fails with LoginException when the user already has an SCLOGIN row.
        /// </summary>
        public UniformUser LoginToUniform( string strUserName, string strPassword, bool bCheckLicences )
        {
            return loginToUniform ( strUserName, strPassword, bCheckLicences, false );
        }

        /// <summary>
        /// Deletes the user's SCLOGIN row and writes the audit record in one transaction, so either
        /// both happen or neither. A missing or mismatched row makes this a no-op that still
        /// commits.
        /// </summary>
        public void LogoutFromUniform( UniformUser user , LogoutLogType logoutLogType )
        {
            m_session.BeginTransaction();
            try 
            {
                logSessionEnd( user , logoutLogType );
            }
            catch( Exception )
            {
                m_session.RollbackTransaction();
                throw;
            }
            m_session.CommitTransaction();
        }

        /// <summary>
        /// Three outcomes. No row gives LoginRecordMissing, and a row whose logon time differs by a
        /// second or more gives LogonTimeMismatch. A forced login elsewhere rewrites LogonDateTime,
        /// so an older session's user object then lands here.
        /// </summary>
        public UserLoginRecordMatchStatus ValidateLoginRecordForUser( UniformUser user )
        {
            UserLoginRecord userLoginRec = retrieveUserLoginRecord( user.Name );

            if ( userLoginRec == null )
            {
                return UserLoginRecordMatchStatus.LoginRecordMissing;
            }

            bool bValid = areLogonTimesEqual(userLoginRec , user );
            if (bValid)
            {
                return UserLoginRecordMatchStatus.ValidMatch;
            }
          
            return UserLoginRecordMatchStatus.LogonTimeMismatch;
        }

        #region private methods    

        /// <summary>
        /// Equal means both times are set and their absolute difference is under one second.
        /// Example: 10:00:00.300 against 10:00:01.100 differs by 0.8 s and matches, while
        /// 10:00:00.300 against 10:00:01.300 differs by exactly 1 s and does not.
        /// </summary>
        private bool areLogonTimesEqual( UserLoginRecord userLoginRec , UniformUser user )
        {
            LogService.ProcessScopedLog.Debug( "User login time = " + user.LogonTime + ", user login record login time = " + userLoginRec.LogonDateTime);
            // A null on either side never counts as a match.
            if ( userLoginRec.LogonDateTime.IsNull || user.LogonTime.IsNull ) 
            {
                return false;
            }

            TimeSpan dtDiff;
				
            // Subtracts the earlier time from the later one so the TimeSpan is never negative.
            if ( userLoginRec.LogonDateTime.Value >= user.LogonTime.Value )
                dtDiff = userLoginRec.LogonDateTime.Value.Subtract ( user.LogonTime.Value );
            else
                dtDiff = user.LogonTime.Value.Subtract ( userLoginRec.LogonDateTime.Value );

            if ( dtDiff.TotalSeconds >= 1 ) 
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Shared by both public login methods. Credentials are checked first, then the optional
        /// licence and seat checks run outside any transaction. Only the SCLOGIN write is
        /// transactional, and it is rolled back and rethrown on any error.
        /// </summary>
        private UniformUser loginToUniform(string strUserName, string strPassword , bool bCheckLicences , bool bOverrideExistingSession )
        {
            UniformUser user = VerifyUserCredentials( strUserName, strPassword );

            if ( bCheckLicences ) 
            {
                checkLicencesAndAvailableSeats( user ); 
            }

            m_session.BeginTransaction();
            try
            {
                logSessionStart( user , bOverrideExistingSession );
            }
            catch( Exception )
            {
                m_session.RollbackTransaction();
                throw;
            }

            m_session.CommitTransaction();
            return user;
        }

        /// <summary>
        /// Throws UniformException unless all of these hold: the site licence and check string
        /// validate and a site-wide seat is free. For a user with a HomeModule, the module licence
        /// must also validate and its seat limit must not be reached.
        /// </summary>
        private void checkLicencesAndAvailableSeats( UniformUser user )
        {
            SiteInfo siteInfo = SiteInfoCache.GetCurrentContextSiteInfo( m_session );

            // Verify site licence and check string.
            if ( validateSiteLicenceAndCheckString( siteInfo ) == false ) 
            {
                throw new UniformException( "UNI-form site licence or check string is invalid." );
            }
            
            // Get seat counts.
            int iMaxConcurrentLogins = UniformAppServices.UniformLicensing.LicenceChecker.GetLicensedSeatCount( siteInfo.SiteID, siteInfo.LicenceString, false );
            int iNumCurrentLogins = UserHelper.GetTotalLoggedInUserCount( m_session );

            // Counts logins before this one is added, so with 10 licensed seats and 10 rows in
            // SCLOGIN the new login is refused.
            if ( iNumCurrentLogins >= iMaxConcurrentLogins ) 
            {
                throw new UniformException( "All licensed UNI-form seats for this site are currently in use." );
            }


            // Validate the module licence if the user has a home module specified.
            if ( StringUtils.StringIsNullOrEmpty( user.HomeModule ) == false ) 
            {
                // GetModuleLicence throws when no licence row exists, so moduleLicence is never
                // null below.
                ModuleLicence moduleLicence = ModuleLicenceCache.GetModuleLicence( user.HomeModule , m_session );

                if ( UniformAppServices.UniformLicensing.LicenceChecker.IsModuleLicenceValid( siteInfo.SiteID , moduleLicence.LicenceString , moduleLicence.ModuleCode , moduleLicence.ModuleLevel ) == false ) 
                {
                    throw new UniformException( "UNI-form module licence for module \"" + moduleLicence.ModuleCode + "\" is invalid." );
                }

                // A null NumberOfUsers or a value of -1 or less skips the module seat check. A
                // value of 0 still applies and refuses every login, since any count is >= 0.
                if ( moduleLicence.NumberOfUsers.IsNull == false &&
                    moduleLicence.NumberOfUsers.Value > -1 ) 
                {
                    // Check for seat counts.
                    int numCurrentLogins = UserHelper.GetLoggedInModuleUserCount ( user.HomeModule , m_session );
                    if ( numCurrentLogins >= moduleLicence.NumberOfUsers ) 
                    {
                        throw new UniformException( "All licensed UNI-form seats for module \"" + moduleLicence.ModuleCode + "\" are currently in use." );
                    }
                }
            }
        }

        /// <summary>
        /// True only when the site licence is valid and then the check string is valid for the
        /// site's ExpiryDate; the check string is not tested at all when the licence fails.
        /// </summary>
        private bool validateSiteLicenceAndCheckString( SiteInfo siteInfo )
        {
            bool bReturn = false;

            if ( UniformAppServices.UniformLicensing.LicenceChecker.IsSiteLicenceValid( siteInfo.SiteID , siteInfo.LicenceString ) ) 
            {
                if ( UniformAppServices.UniformLicensing.LicenceChecker.IsCheckStringValid( siteInfo.SiteID , siteInfo.CheckString , siteInfo.ExpiryDate.Value ) ) 
                {
                    bReturn = true;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Stamps LogonTime with the local current time, then creates or overwrites the SCLOGIN row
        /// carrying that same time, which later comparisons depend on. Runs inside the caller's
        /// transaction.
        /// </summary>
        private void logSessionStart(UniformUser user , bool bOverrideExistingSession )
        {
            // Set before any check, so even a refused login leaves the new time on the user
            // object.
            user.LogonTime = DateTime.Now;

            UserLoginRecord userLoginRec;

            if( bOverrideExistingSession == false  ) 
            {
                userLoginRec = retrieveUserLoginRecord( user.Name );
                // Any existing row, recent or stale, blocks a normal login; only the forced path
                // replaces it.
                if ( userLoginRec != null  ) 
                {
                    LogService.ProcessScopedLog.Info("The specified user \"" + user.Name + "\" is already logged in under a different UNI-form session.  Original login time is " + userLoginRec.LogonDateTime.ToString() + "." );
                    throw new LoginException("The specified user is already logged in under a different UNI-form session.  UNI-form does not permit multiple logins by the same user.");
                }
                createNewUserLoginRecord( user );
            }		
            else 
            {
                bool bCreateNewLogin = false; 
                // The login record needs to be forced for the new user.  If the login record exists, it
                // will be updated.  If it doesn't exist, it will be created.  This will override the
                // existing login for the specified user.                
                
                m_session.UseTransactionalConnectionForRetrieval = true;
                // Both sides are upper-cased so the name match ignores case, and apostrophes are
                // escaped before the name goes into the literal.
                string strStatement = "SELECT * FROM SCLOGIN WHERE UPPER(USERNAME) = '" + SqlFormatter.EscapeApostrophes( user.Name.ToUpper()) +
                    "' FOR UPDATE";
                userLoginRec = (UserLoginRecord)m_session.RetrieveObject ( strStatement , typeof( UserLoginRecord ) ) ;
                if ( userLoginRec == null ) 
                {
                    LogService.ProcessScopedLog.Debug("Forced logon has been requested but no existing User Login record exists.");
                    bCreateNewLogin = true;
                }

                // Restored right after the locked read so later retrievals on this session use the
                // normal connection again.
                m_session.UseTransactionalConnectionForRetrieval = false;
                if ( bCreateNewLogin == false ) 
                {
                    LogService.ProcessScopedLog.Debug("Forced logon has been requested.  Previous User Login Record is being overridden.");
                    // Only the logon time changes, so any earlier session still holding the old
                    // time now fails areLogonTimesEqual.
                    userLoginRec.LogonDateTime = user.LogonTime;
                    m_session.UpdateObject( userLoginRec );
                }
                else 
                {
                    createNewUserLoginRecord( user );
                }
            }
        }

        /// <summary>
        /// Deletes the SCLOGIN row and writes an audit record only when the row exists and its
        /// logon time matches the user's to within a second. Otherwise it does nothing and raises
        /// no error, so a session displaced by a forced login cannot remove the newer session's
        /// row.
        /// </summary>
        private void logSessionEnd(UniformUser user , LogoutLogType logoutLogType)
        {
            bool bLoginRecordError = false;
            bool bLoginRecordExists = false;

            UserLoginRecord userLoginRec = retrieveUserLoginRecord( user.Name );
           		
            if ( userLoginRec != null ) // the DB login record exists
            {
                bLoginRecordExists = true;
                
                if ( areLogonTimesEqual( userLoginRec, user ) == false ) 
                {
                    bLoginRecordError = true;
                }
            }
            else // the DB login record does not exist 
            {
                bLoginRecordExists = false;
            }

            if ( bLoginRecordExists == true  && bLoginRecordError == false ) 
            {

                if ( LogService.ProcessScopedLog.IsDebugEnabled ) 
                    LogService.ProcessScopedLog.Debug( "Deleting login record from SCLOGIN, user name is\"" + user.Name + "\".");

                m_session.DeleteObject ( userLoginRec ); 

                // Written only after a matching delete, so each audit record corresponds to one
                // removed login row.
                createNewUserLoginAuditRecord( user , logoutLogType);
            }		
               

        }

        /// <summary>
        /// Fills the audit record from the user's name and logon time and stamps CreatedDate with
        /// the local current time. It maps the logout reason to a one-letter LogType, inserts the
        /// record and returns its KeyVal.
        /// </summary>
        private string createNewUserLoginAuditRecord( UniformUser user , LogoutLogType logoutLogType )
        {
            UserLoginAuditRecord newRec = new UserLoginAuditRecord();
            // KeyVal is not assigned anywhere else in this method, so the returned key comes from
            // this call.
            PrimaryKeyGenerator.PopulatePrimaryKeyValues ( newRec , m_session , user );
			
            newRec.UserName = user.Name;
            newRec.LogonDateTime = user.LogonTime;
            newRec.CreatedDate = DateTime.Now;

            // An enum value not listed here leaves LogType unset.
            switch ( logoutLogType )
            {
                case LogoutLogType.SessionExpired: newRec.LogType = "T"; break;
                case LogoutLogType.SystemFailure: newRec.LogType = "E"; break;
                case LogoutLogType.TerminatedByAdmin: newRec.LogType = "X"; break;
                case LogoutLogType.UserLogout: newRec.LogType = "C"; break;
            }


            if ( LogService.ProcessScopedLog.IsDebugEnabled ) 
                LogService.ProcessScopedLog.Debug( "Writing audit record to SCLOGINLOG, user name is\"" + user.Name + "\".");

            m_session.InsertObject ( newRec );

            return newRec.KeyVal;
        }

        /// <summary>
        /// Inserts a fresh SCLOGIN row with the user's home module, name and logon time. Spatial
        /// becomes Yes only when the user's flag is True; otherwise the new field keeps its
        /// default.
        /// </summary>
        private void createNewUserLoginRecord( UniformUser user )
        {
            UserLoginRecord userLoginRec = new UserLoginRecord();			
            userLoginRec.HomeModule = user.HomeModule;
            userLoginRec.UserName = user.Name;
            userLoginRec.LogonDateTime = user.LogonTime;

            if( user.Spatial.Value == TrueFalseFieldValue.True)
            {
                userLoginRec.Spatial.Value = YesNoFieldValue.Yes;
            }
            
            m_session.InsertObject ( userLoginRec );
        }

        /// <summary>
        /// Case-insensitive lookup of the user's SCLOGIN row, returning null when none exists;
        /// shared by login, logout and validation.
        /// </summary>
        private UserLoginRecord retrieveUserLoginRecord( string strUserName )
        {
            string strStatement = "SELECT * FROM SCLOGIN WHERE UPPER(USERNAME) = '" + SqlFormatter.EscapeApostrophes( strUserName.ToUpper() ) + "'";
            return (UserLoginRecord)m_session.RetrieveObject ( strStatement , typeof( UserLoginRecord ) );
        }

        /// <summary>
        /// Prefixes the password with two characters, encrypts it with a two-character key, and
        /// drops the first two characters of the result. The output is compared directly with
        /// SCUSER passwords, so none of these three steps can change on its own.
        /// </summary>
        private string encryptPassword( string strPassword )
        {
            string strInput = "PW" + strPassword;
            string strKey = "PW";
            string strEncrypted = UniCrypto.Encrypt( strInput, strKey );
				
            strEncrypted = strEncrypted.Substring( 2 , strEncrypted.Length - 2 );

            return strEncrypted;
        }

        #endregion
   

    }
}
