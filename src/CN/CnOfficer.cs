/*
 * Maps one officer row, including rates used for cost calculations and an optional list of contact
 * records. Setting Title, FirstName or Surname rebuilds the public Name field from all three
 * parts, so Name always reflects the latest setter call. Writing Name directly is overwritten by
 * the next setter call.
 */
using GALRENO.DataAccess;
using GALRENO.UniformAppServices;
using System.Collections;
using GALRENO.Persistence;
using NullableTypes;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// CnOfficer class
	/// This class represents the CnOfficer table
	/// </summary>
	public class CnOfficer
	{
		#region Private data members
		private string				m_strTitle;
		private string				m_strFirstName;
		private string				m_strSurname;
		
		/// <summary>
		/// Untyped list expected to hold CnOfficerContact items, which CnOfficerContacts relies on
		/// when it converts the list.
		/// </summary>
		private ArrayList			m_ContactDetails;			
		#endregion

		#region Public data members

		public TrueFalseCharField	Historic;
		public NullableDecimal 		HourlyRate;
		public NullableDecimal 		HourlyCharge;
		public NullableDecimal 		CarAllowance;
		public NullableDecimal 		MilageRate;
		public NullableDecimal 		OnCostPercentage;

		#endregion
		#region constructor

		public CnOfficer()
		{
			
		}
		#endregion
		
		#region public properties

		public string OfficerCode;
		//This field is auto-populated by calculating Title, 
		//First Name and Second Name/ Surname 
		
		public string U_VERSION;

        public string Name;
		public string Phone;
		public string JobTitle;
		public string Email;
        public string OfficerUnit;
		
		public string Title 
		{
			get { return m_strTitle;}
			set {m_strTitle = value; updateName();}
		}

		public string FirstName 
		{
			get { return m_strFirstName;}
			set {m_strFirstName = value; updateName();}
		}

		public string Surname 
		{
			get { return m_strSurname;}
			set {m_strSurname = value; updateName();}
		}
		
		public ArrayList ContactDetails 
		{
			get { return m_ContactDetails;}
			set { m_ContactDetails = value;}
		}

		/// <summary>
		/// Builds a new typed array from ContactDetails on every read. It returns null when no list
		/// is set, and an item of another type makes ToArray throw InvalidCastException.
		/// </summary>
		public CnOfficerContact[] CnOfficerContacts	
		{
			
			get 
			{
				if(m_ContactDetails != null)
				{
                    return (CnOfficerContact[])m_ContactDetails.ToArray(typeof(CnOfficerContact));
				}
				
				return null;
			}			
		}

		#endregion
		/// <summary>
		/// Joins only the non-empty parts with single spaces. For example, Title "Dr", no first
		/// name and Surname "Lee" gives "Dr Lee", and only FirstName "Ann" gives "Ann". The result
		/// is passed through ForceStringLength with a length of 60.
		/// </summary>
		private void updateName()
		{
			Name = null;
			if(!StringUtils.StringIsNullOrEmpty(m_strTitle))
			{
				// set the leading space
				Name = m_strTitle;
				if(!StringUtils.StringIsNullOrEmpty(m_strFirstName) || !StringUtils.StringIsNullOrEmpty(m_strSurname))
				{
					Name += " ";
				}
			}
			if(!StringUtils.StringIsNullOrEmpty(m_strFirstName))
			{
				Name += m_strFirstName;
				if(!StringUtils.StringIsNullOrEmpty(m_strSurname))
				{
					Name += " ";
				}
			}
			if(!StringUtils.StringIsNullOrEmpty(m_strSurname))
			{
				Name += m_strSurname;
			}
			
			Name = StringUtils.ForceStringLength(Name, 60);
		}
	}
}
