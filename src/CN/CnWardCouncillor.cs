/*
 * Maps one councillor row with ward, phone and address details, plus an optional untyped list of
 * contact records that CnWardCouncillorContacts exposes as a typed array.
 */
using GALRENO.DataAccess;
using GALRENO.UniformAppServices;
using System.Collections;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// CnWardCouncillor object
	/// This class represents the CnWardCouncillor table in uniform
	/// </summary>
	public class CnWardCouncillor
	{
		//Repeatable set
		public string CouncillorKeyValue;
		public string CouncillorName;
		public string Address;
		public string FaxNumber;
		public string WorkPhoneNumber;
		public string HomePhoneNumber;
		public string WardCode;
		public string WardName;
		public string Website;
		public TrueFalseCharField IsHistoric;

		//ArrayList containing CnWardCouncillorContacts
		private	ArrayList				mContactDetails;

		//default Constructor
		public CnWardCouncillor()
      {
       
			}
	
		//properties
      
      public ArrayList ContactDetails 
		{
			get { return mContactDetails;}
			set { mContactDetails = value;}
      }
    
      /// <summary>
      /// Copies the list into a new array on each read and returns null when no list is set. A
      /// non-CnWardCouncillorContact item makes ToArray throw InvalidCastException.
      /// </summary>
      public CnWardCouncillorContact[] CnWardCouncillorContacts  
		{
			get 
			{
				if(mContactDetails != null)
				{
					return (CnWardCouncillorContact[])mContactDetails.ToArray(typeof(CnWardCouncillorContact));
				}
				else
				{
					return null;
				}
			}
		}
	}
}
