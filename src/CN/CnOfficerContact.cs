namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// CnOfficer class
	/// This class represents the CnOfficerContact table
	/// </summary>
	public class CnOfficerContact
	{
		#region Public data fields		
	
		/// <summary>
		/// Item type held in CnOfficer.ContactDetails and returned by CnOfficerContacts.
		/// </summary>
		public string TechnicalKey;
		
		public string OfficerCode;

		public string ContactType;

		public string Address;
		#endregion
	}
}
