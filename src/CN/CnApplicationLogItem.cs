/*
 * Data holder for an application log row. GetExtendedPropertyHistoryByPropertyKeys fills it,
 * selecting columns from this type's class-to-database map. Some properties wrap fields of a
 * different name: TechnicalKey holds the key value, ModuleCode the subsystem, SystemId the system
 * id and Reference the reference value. Compared with ApplicationLogItem it adds status text,
 * type, type text, trade name and a property technical key.
 */
using System;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
    /// <summary>
    /// Summary description for CNApplicationLogItem.
    /// </summary>
    public class CNApplicationLogItem
    {
        #region private instance variables

        private string mKeyVal;
        private string mSubsys;
        private string mRefVal;
        private string mSysID;
        private string mStatus;
        private string mStatusText;
        private string mDescription;
        private string mDetails;
        private string mRecType;
        private string mDbRec;
        private string mOutcome;
        /// <summary>
        /// NullableDateTime lets the created and closed dates be absent, which plain DateTime
        /// cannot.
        /// </summary>
        private NullableTypes.NullableDateTime mCreatedDate;
        private NullableTypes.NullableDateTime mClosedDate;
        /// <summary>
        /// Unlike the other members here, U_VERSION is a public field, not a property.
        /// </summary>
        public string U_VERSION;
        private string mType;
        private string mTypeText;
        private string mTradeName;
        private string mPropertyTechnicalKey;

        #endregion private instance variables

        #region Public Properties
        /// <summary>
        /// The property is named TechnicalKey, though its field is mKeyVal; the history query
        /// filters on the KEYVAL column.
        /// </summary>
        public string TechnicalKey
        {
            get { return mKeyVal; }
            set { mKeyVal = value; }
        }

        /// <summary>
        /// Holds the subsystem code, the value ApplicationLogItem keeps as Subsys.
        /// </summary>
        public string ModuleCode
        {
            get { return mSubsys; }
            set { mSubsys = value; }
        }

        public string SystemId
        {
            get { return mSysID; }
            set { mSysID = value; }
        }

        public string Status
        {
            get { return mStatus; }
            set { mStatus = value; }
        }

        /// <summary>
        /// Stored beside Status with no link between them; nothing here derives one from the other.
        /// </summary>
        public string StatusText
        {
            get { return mStatusText; }
            set { mStatusText = value; }
        }

        public string Reference
        {
            get { return mRefVal; }
            set { mRefVal = value; }
        }

        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public string Details
        {
            get { return mDetails; }
            set { mDetails = value; }
        }

        public string RecType
        {
            get { return mRecType; }
            set { mRecType = value; }
        }

        public string DbRec
        {
            get { return mDbRec; }
            set { mDbRec = value; }
        }

        public string Outcome
        {
            get { return mOutcome; }
            set { mOutcome = value; }
        }

        public NullableTypes.NullableDateTime CreatedDate
        {
            get { return mCreatedDate; }
            set { mCreatedDate = value; }
        }

        public NullableTypes.NullableDateTime ClosedDate
        {
            get { return mClosedDate; }
            set { mClosedDate = value; }
        }
        

        public string Type
        {
            get { return mType; }
            set { mType = value; }
        }

        public string TypeText
        {
            get { return mTypeText; }
            set { mTypeText = value; }
        }

        public string TradeName
        {
            get { return mTradeName; }
            set { mTradeName = value; }
        }

        /// <summary>
        /// Held separately from TechnicalKey; the two carry different keys.
        /// </summary>
        public string PropertyTechnicalKey
        {
            get { return mPropertyTechnicalKey; }
            set { mPropertyTechnicalKey = value; }
        }
        #endregion Public Properties
    }
}
