/*
 * Keeps CnNameCase entries in an ArrayList and finds one by its upper case word, ignoring case;
 * GetActualWordForUpperCaseWord builds on that lookup.
 */
namespace GALRENO.CentralServices.CN
{
	using System;
	using GALRENO.Persistence;
	using GALRENO.Persistence.QueryObjects;
	using GALRENO.Persistence.ORMetadata;
	using GALRENO.Persistence.UniformSession;

	/// <summary>
	/// Summary description for CnNameCaseList.
	/// </summary>
	public class CnNameCaseList : System.Collections.ArrayList
	{
        public CnNameCaseList() : base()
		{
		}
		
		public CnNameCase GetCnNameCaseFromListByUpperCaseWord(string strUpperCaseWord)
		{
			if (strUpperCaseWord == null)
			{
				throw new ArgumentNullException("strUpperCaseWord");
			}
			// Both the argument and each entry's word are upper cased before comparing, so "smith"
			// matches an entry stored as "SMITH" or "Smith"; entries with a null word are skipped
			// and the first match wins.
			string strUpperCaseWordUpper = strUpperCaseWord.ToUpper();
			CnNameCase objFoundName = null;
			
			foreach (CnNameCase objName in this)
			{
				if (objName.UpperCaseWord != null 
					&& objName.UpperCaseWord.ToUpper() == strUpperCaseWordUpper)
				{
					objFoundName = objName;
					break;
				}
			}
			
			return objFoundName;
		}

		public string GetActualWordForUpperCaseWord(string strUpperCaseWord)
		{
			// The result is an empty string when no entry matches.
			string strReturnValue = "";
			
			CnNameCase objName = this.GetCnNameCaseFromListByUpperCaseWord(strUpperCaseWord);
			if (objName != null)
			{
				strReturnValue = objName.ActualWord;
			}
			
			return strReturnValue;
		}

		/// <summary>
		/// The untyped Add throws for anything that is not a CnNameCase, null included.
		/// </summary>
		public override int Add(object value)
		{
			if (value is CnNameCase)
			{
				return base.Add(value);
			}
			else
			{
				throw new ArgumentException("Cannot add type " + value.GetType() + " to CnNameCaseList");
			}
		}

		public int Add(CnNameCase value)
		{
			return base.Add(value);
		}
	}
}
