/*
 * Holds one team-to-officer pairing. ValidateCnOfficerCodeValueByTeamCode looks these up by
 * TEAMCODE and OFFCODE to decide whether an officer belongs to a team.
 */
namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// CnTeamOfficerLink class
	/// This class represents the CnTeamOfficerLink table
	/// </summary>
	public class CnTeamOfficerLink
	{
		#region Private data members
		private string mTeamCode;
        private string mOfficerCode;
		#endregion

		#region Constructor

		public CnTeamOfficerLink()
			{

			}
		#endregion
		
        #region public properties
		public string TeamCode
		{
			get {return mTeamCode;}
			set {mTeamCode = value;}
		}
        public string OfficerCode
        {
            get {return mOfficerCode;}
            set {mOfficerCode = value;}
        }
        #endregion

	}
}
