using GALRENO.DataAccess;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// CnWardCouncillor class
	/// This class represents the CnWardCouncillorContact table
	/// </summary>
	public class CnWardCouncillorContact
	{
		#region Public data members
		/// <summary>
		/// Item type for CnWardCouncillor.ContactDetails. The typed accessor casts every list entry
		/// to this class.
		/// </summary>
		public string TechnicalKey;	
		public string ParentKey;		
		public string ContactType;	
		public string Address;
		#endregion

		#region constructor
		public CnWardCouncillorContact()
		{
			
		}
		#endregion
	}
}
