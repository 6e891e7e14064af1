/*
 * Holds one status-change event for a record: old and new status codes with their descriptions,
 * event date and time, creator, parent key and version. All are plain get/set properties over
 * private fields. Implementing IAuditable lets AuditManager.SaveAuditRecord audit an instance. The
 * explicit interface members report RefVal as the reference value, TechnicalKeyValue as the unique
 * identifier, and the fixed entity name CNEVENTLOG.
 */
using System;
using System.Data.SqlClient;

using GALRENO.Persistence.QueryObjects;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
    public class AuditStatus : IAuditable
    {
        private string mKeyVal;
        private string mSubsys;
        private string mRefVal;
        /// <summary>
        /// Non-nullable DateTime fields read as DateTime.MinValue until they are set.
        /// </summary>
        private DateTime mEventDate;
        private string mEventDescn;
        /// <summary>
        /// The event time is kept as a string separate from EventDate, so nothing here merges the
        /// two.
        /// </summary>
        private string mEventTime;
        private DateTime mUpdatedDate;
        private DateTime mCreatedDate;
        private string mCreatedBy;
        private string mParentKeyValue;
        private string mNewStatus;
        private string mOldStatus;
        private string mNewStatusDescn;
        private string mOldStatusDescn;
        private string mTerry;
        private string mUversion;

        /// <summary>
        /// Wraps mKeyVal; the same value is returned as the IAuditable unique identifier.
        /// </summary>
        public string TechnicalKeyValue
        {
            get
            {
                return mKeyVal;
            }
            set
            {
                mKeyVal = value;
            }
        }

        public string Subsys
        {
            get
            {
                return mSubsys;
            }
            set
            {
                mSubsys = value;
            }
        }

        /// <summary>
        /// This value is also what auditing records as the reference value.
        /// </summary>
        public string RefVal
        {
            get
            {
                return mRefVal;
            }
            set
            {
                mRefVal = value;
            }
        }

        public DateTime EventDate
        {
            get
            {
                return mEventDate;
            }
            set
            {
                mEventDate = value;
            }
        }

        public string EventTime
        {
            get
            {
                return mEventTime;
            }
            set
            {
                mEventTime = value;
            }
        }

        public string EventDescription
        {
            get
            {
                return mEventDescn;
            }
            set
            {
                mEventDescn = value;
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return mCreatedDate;
            }
            set
            {
                mCreatedDate = value;
            }
        }

        public DateTime UpdatedDate
        {
            get
            {
                return mUpdatedDate;
            }
            set
            {
                mUpdatedDate = value;
            }
        }

        /// <summary>
        /// Status codes and their description texts are stored independently; no setter keeps a
        /// code and its description in step.
        /// </summary>
        public string OldStatus
        {
            get { return mOldStatus; }
            set { mOldStatus = value; }
        }

        public string CreatedBy
        {
            get { return mCreatedBy; }
            set { mCreatedBy = value; }
        }

        public string ParentKeyValue
        {
            get { return mParentKeyValue; }
            set { mParentKeyValue = value; }
        }

        public string NewStatus
        {
            get { return mNewStatus; }
            set { mNewStatus = value; }
        }

        public string NewStatusDescription
        {
            get { return mNewStatusDescn; }
            set { mNewStatusDescn = value; }
        }

        public string OldStatusDescription
        {
            get { return mOldStatusDescn; }
            set { mOldStatusDescn = value; }
        }

        public string Terry
        {
            get { return mTerry; }
            set { mTerry = value; }
        }

        public string U_VERSION
        {
            get { return mUversion; }
            set { mUversion = value; }
        }

        #region IAuditable Members

        /// <summary>
        /// Explicit members are reachable only through an IAuditable reference, which is how
        /// AuditManager reads them.
        /// </summary>
        string IAuditable.ReferenceValue
        {
            get { return RefVal; }
        }

        string IAuditable.EntityName
        {
            // Every instance reports this same name, so all status events are audited under one
            // entity.
            get { return "CNEVENTLOG"; }
        }

        string IAuditable.UniqueIdentifier
        {
            // Same value as TechnicalKeyValue, so it stays null until that is set.
            get { return TechnicalKeyValue; }
        }

        #endregion
    }
}
