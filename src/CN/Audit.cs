/*
 * Builds and stores audit rows for changes to IAuditable objects. AuditItem holds its action both
 * as a one-letter code and as an AuditActionType, and each property's setter updates the other so
 * the two stay in step. AuditManager.SaveAuditRecord fills an AuditItem from the auditable object,
 * the user name and the screen name, then inserts it through the PersistenceSession. It does so
 * only when a user name is given and the current site's preferences enable auditing.
 */
using System;
using System.Data.SqlClient;

using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;
using GALRENO.UniformAppServices;
using GALRENO.CentralServices.SC;

namespace GALRENO.CentralServices.CN
{
    /// <summary>
    /// Summary description for Audit.
    /// </summary>
    public class AuditItem
    {
        #region Attributes

        /// <summary>
        /// These two fields are kept in step only through the Action and AuditActionType setters.
        /// </summary>
        private String m_strAction;
        private AuditActionType m_eActionType;
        public String UserName;
        public String TechnicalKeyValue;
        public NullableTypes.NullableDateTime ChangeDate;
        public String ReferenceValue;
        public String FormName;
        public String EntityName;

        #endregion

        #region Properties

        public String Action
        {
            get
            {
                return m_strAction;
            }

            set
            {
                m_strAction = value;
                m_eActionType = ActionStringToAuditActionType(m_strAction);
            }
        }
        
        public AuditActionType AuditActionType
        {
            get
            {
                return m_eActionType;
            }
            
            set
            {
                // Writing the enum rewrites the code, so an Action of D read back after this
                // setter becomes E.
                m_eActionType = value;
                m_strAction = AuditActionTypeToString(m_eActionType);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Any value not matched by a case leaves the result null.
        /// </summary>
        public static String AuditActionTypeToString(AuditActionType actionType)
        {
            String strAction = null;

            switch(actionType)
            {
                case AuditActionType.Delete:
                    strAction = "E";
                    break;

                case AuditActionType.Insert:
                    strAction = "I";
                    break;

                case AuditActionType.Update:
                    strAction = "U";
                    break;
            }

            return strAction;
        }

        public static AuditActionType ActionStringToAuditActionType(String strAction)
        {
            AuditActionType action;

            switch(strAction)
            {
                case "E":
                // D is accepted as a second code for Delete, but AuditActionTypeToString always
                // writes Delete as E.
                case "D":
                    action = AuditActionType.Delete;
                    break;

                case "I":
                    action = AuditActionType.Insert;
                    break;

                case "U":
                    action = AuditActionType.Update;
                    break;

                default:
                    // Any other code, including null, ends here, because a switch on a null string
                    // falls to default.
                    throw new UniformException(String.Format
                        ("Invalid Audit ACTION string {0}", strAction));

            }

            return action;
        }

        #endregion
    }

    public class AuditManager
    {

        #region Constructors
        /// <summary>
        /// The private constructor blocks instances; the class is used only through its static
        /// method.
        /// </summary>
        private AuditManager() {}
        #endregion

        #region Public methods

        /// <summary>
        /// Writes one audit row for auditObj, or returns without writing when the user name is
        /// empty or site auditing is off.
        /// </summary>
        public static void SaveAuditRecord(IAuditable auditObj, string strScreenName, 
                    string strUserName, AuditActionType auditAction, PersistenceSession session)
        {
            // With no user name the method returns before the site lookup, so no row is written.
            if(StringUtils.StringIsNullOrEmpty(strUserName))
                return; 

            // if screen name is not provided, use default (name of the system that made the
            // call).
            if(StringUtils.StringIsNullOrEmpty(strScreenName))
                strScreenName = "UFWEB"; 

            // record audit only if system preferences allow auditing
            SiteInfo siteInfo = SiteInfoCache.GetCurrentContextSiteInfo(session);
            if (!siteInfo.SitePreferences.IsAuditingEnabled())
            {
                return;
            }
            
            // Save audit record
            AuditItem auditItem = new AuditItem();
            auditItem.UserName = strUserName;
            auditItem.FormName = strScreenName;
            auditItem.ChangeDate = System.DateTime.Now;
            // Setting the enum also fills the one-letter Action code stored with the row.
            auditItem.AuditActionType = auditAction;
            // Entity name, reference and key come from the IAuditable members of the object being
            // audited.
            auditItem.EntityName = auditObj.EntityName;
            auditItem.ReferenceValue = auditObj.ReferenceValue;
            auditItem.TechnicalKeyValue = auditObj.UniqueIdentifier;

            session.InsertObject(auditItem);

            LogService.ProcessScopedLog.Debug("Audit record created.");
        }

        #endregion
    }

}
