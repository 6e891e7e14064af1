using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;
using GALRENO.Persistence.UniformSession;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for CnNameCase.
	/// </summary>
	public class CnNameCase
	{
		public CnNameCase()
		{
		}

		string mKeyVal;
		string mUpperCaseWord;
		string mActualWord;

		public string U_VERSION;

		//Propeties
		public string KeyVal
		{
			get{return this.mKeyVal;}
			set{mKeyVal = value;}
		}
		/// <summary>
		/// Matching applies ToUpper to both this value and the search word, so the stored case does
		/// not affect lookups.
		/// </summary>
		public string UpperCaseWord
		{	//This is actually either Upper or Title Case
			get{return this.mUpperCaseWord;}
			set{mUpperCaseWord = value;}
		}
		public string ActualWord
		{
			get{return this.mActualWord;}
			set{mActualWord = value;}
		}
	}
}
