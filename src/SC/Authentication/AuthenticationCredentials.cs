/*
 * Holds one logged-in user, the database alias ID that user logged into, and a connection string
 * derived from that alias on demand. The constructor stores the user and alias unchecked, while
 * the DatabaseID setter validates any new alias against the configured databases. Reading the user
 * throws when none was supplied.
 */
namespace GALRENO.CentralServices.SC.Authentication
{
    using System;
    using GALRENO.UniformAppServices;
    using GALRENO.UniformAppServices.DbConnection;

    public class AuthenticationCredentials
    {
        #region private fields
        private UniformUser m_currentUser;
        private string m_strDatabaseID;
        private string m_strConnectionString;
        #endregion

        #region constructors
        public AuthenticationCredentials(UniformUser user, string strDatabaseID)
        {
            m_currentUser = user;
            m_strDatabaseID = strDatabaseID;
        }
        #endregion

        #region public properties
        public UniformUser CurrentUniformUser
        {
            get
            {
                // A null user means the credentials were built or reset without one; the manager's
                // CurrentUniformUser then gets this exception rather than null.
                if (m_currentUser == null)
                {
                    //nothing to send here
                    throw new UniformException("No User Context has been created.  Cannot retrieve user information.");
                }
                else
                {
                    return m_currentUser;
                }
            }
            set { m_currentUser = value; }
        }

        public string DatabaseID
        {
            get { return m_strDatabaseID; }
            // Only assignments through this setter are validated; values passed to the constructor
            // skip both checks.
            set
            {
                if (StringUtils.StringIsNullOrEmpty(value))
                {
                    throw new ArgumentException("A database alias ID must be supplied.", "value");
                }

                if (!(DatabaseAliasHelper.IsValidDatabaseID(value)))
                {
                    throw new ArgumentException("The specified database alias ID is invalid and does not exist among the configured databases for this application.", "value");
                }

                m_strDatabaseID = value;
            }
        }

        public string ConnectionString
        {
            get
            {
                // Looked up from the alias on first read and cached; later reads return the cached
                // string even after DatabaseID is reassigned.
                if (m_strConnectionString == null)
                {
                    m_strConnectionString = DatabaseAliasHelper.GetConnectionString(m_strDatabaseID);
                }

                return m_strConnectionString;
            }
        }
        #endregion
    }
}
