/*
 * Carries the officer code, and optionally the team code, that failed validation. It keeps both
 * through serialization and appends them to the base message text.
 */
using System;
using System.Runtime.Serialization;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	[Serializable]
    public class InvalidCnOfficerCodeValueException : UniformException
	{
        private string mOfficerCode;
        private string mTeamCode;
		public InvalidCnOfficerCodeValueException() : base()
		{}
        public InvalidCnOfficerCodeValueException(string OfficerCode,string TeamCode,string message) : base(message)
		{
            mOfficerCode = OfficerCode;
            mTeamCode = TeamCode;
		}
        /// <summary>
        /// Leaves TeamCode null, which makes Message omit the team part.
        /// </summary>
        public InvalidCnOfficerCodeValueException(string OfficerCode,string message) : base(message)
		{
            mOfficerCode = OfficerCode;
		}
        public InvalidCnOfficerCodeValueException(string message) : base(message)
		{}
        public InvalidCnOfficerCodeValueException(string message, System.Exception inner) : base(message,inner)
		{}
        /// <summary>
        /// Reads back the "OfficerCode" and "TeamCode" entries written by GetObjectData. The names
        /// in both places must match, or deserialization fails.
        /// </summary>
        public InvalidCnOfficerCodeValueException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
            mOfficerCode = info.GetString("OfficerCode");
            mTeamCode = info.GetString("TeamCode");
		}

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
            info.AddValue("OfficerCode",mOfficerCode,typeof(string));
            info.AddValue("TeamCode",mTeamCode,typeof(string));
			base.GetObjectData(info, context);
		}

        public string OfficerCode
        {
            get{return mOfficerCode;}
        }

        public string TeamCode
        {
            get{return mTeamCode;}
        }

        /// <summary>
        /// Appends the codes to the base text. For example, a base text of "Bad code." with
        /// OfficerCode "X1" and TeamCode "T2" reads "Bad code. OfficerCode: X1, TeamCode: T2".
        /// </summary>
        public override string Message
        {
            get
            {
                string message = null;

                // if TeamCode not specified then do not include it in message
                if (TeamCode != null)
                    message = string.Format(" OfficerCode: {0}, TeamCode: {1}", OfficerCode, TeamCode);
                else
                    message = string.Format(" OfficerCode: {0}", OfficerCode);

                return base.Message + message;
            }
        }
	}
}
