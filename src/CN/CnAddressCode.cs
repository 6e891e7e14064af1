/*
 * Holds one address-code entry as private fields behind properties. Setting Title, ForeNames or
 * Surname rebuilds FullName from the three parts. Non-empty parts are joined by single spaces, and
 * the result goes through StringUtils.ForceStringLength with 60. FullName can also be set
 * directly, but the next change to any name part overwrites it.
 */
using GALRENO.Persistence;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// CnAddressCode corresponds to rows in the CNADDRD table in the Central Services
	/// database.  It can be used with OR/M services to retrieve address code 
	/// information. 
	/// </summary>
	public class CnAddressCode
	{
		#region Private Members

		private string mListName;
		private string mCode;
		private string mFullName;
		private string mSurname;
		private string mForeNames;
		private string mTitle;
		private string mAddress;
		private string mPhoneNumber;
		private string mFaxNumber;
		private string mDxNumber;
		private string mEmailAddress;
		private string mTradingAs;
		private string mContactName;
		private string mFormOfAddress;
		private string mCategoryCode;
		private TrueFalseCharField mHistoric;

		public string U_VERSION;

		#endregion Private Members

		public CnAddressCode()
		{
		}

		#region Public Properties

		public string ListName
		{
			set { mListName = value; }
			get { return mListName; }
		}

		public string Code
		{
			set { mCode = value; }
			get { return mCode; }
		}

		public string FullName
		{
			set { mFullName = value; }
			get { return mFullName; }
		}

		public string Surname
		{
			set 
			{ 
				mSurname = value;
				// Each name setter rebuilds FullName, so setting the parts one at a time
				// recomputes it after every assignment and ends with the full set.
				updateName();
			}
			get { return mSurname; }
		}

		public string ForeNames
		{
			set 
			{ 
				mForeNames = value; 
				updateName(); 
			}
			get { return mForeNames; }
		}

		public string Title
		{
			set 
			{ 
				mTitle = value; 
				updateName();
			}
			get { return mTitle; }
		}

		public string Address
		{
			set { mAddress = value; }
			get { return mAddress; }
		}

		public string PhoneNumber
		{
			set { mPhoneNumber = value; }
			get { return mPhoneNumber; }
		}

		public string FaxNumber
		{
			set { mFaxNumber = value; }
			get { return mFaxNumber; }
		}

		public string DxNumber
		{
			set { mDxNumber = value; }
			get { return mDxNumber; }
		}

		public string EmailAddress
		{
			set { mEmailAddress = value; }
			get { return mEmailAddress; }
		}

		public string TradingAs
		{
			set { mTradingAs = value; }
			get { return mTradingAs; }
		}

        public string ContactName
		{
			set { mContactName = value; }
			get { return mContactName; }
		}

		public string FormOfAddress
		{
			set { mFormOfAddress = value; }
			get { return mFormOfAddress; }
		}

		public string CategoryCode
		{
			set { mCategoryCode = value; }
			get { return mCategoryCode; }
		}

		public TrueFalseCharField Historic
		{
			set { mHistoric = value; }
			get { return mHistoric;}
		}

		#endregion Public Properties

		#region Private Methods

		/// <summary>
		/// Title T, ForeNames F and Surname S give "T F S". With ForeNames empty the result is "T
		/// S". With all three empty, FullName is null when it reaches the length step.
		/// </summary>
		private void updateName()
		{
			mFullName = null;
			if(!StringUtils.StringIsNullOrEmpty(mTitle))
			{
				mFullName = mTitle;
				// A space follows the title only when another part comes after it, so no trailing
				// space is left.
				if(!StringUtils.StringIsNullOrEmpty(mForeNames) ||
					!StringUtils.StringIsNullOrEmpty(mSurname))
				{
					mFullName += " ";
				}
			}
			
			if(!StringUtils.StringIsNullOrEmpty(mForeNames))
			{
				mFullName += mForeNames;
				// The space between fore names and surname is likewise added only when a surname
				// follows.
				if(!StringUtils.StringIsNullOrEmpty(mSurname))
				{
					mFullName += " ";
				}
			}
			
			if(!StringUtils.StringIsNullOrEmpty(mSurname))
			{
				mFullName += mSurname;
			}

			// update through standard procedures
			mFullName = StringUtils.ForceStringLength(mFullName, 60); // field length = 60
		}
		#endregion Private Methods
	}
}
