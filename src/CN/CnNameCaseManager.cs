using System;
using System.Globalization;
using System.Threading;
using System.Text.RegularExpressions;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;
using GALRENO.Persistence.UniformSession;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// The name case list is a static field shared by every instance. It is loaded from the
	/// database on first use.
	/// </summary>
	public class CnNameCaseManager
	{
		private PersistenceSession session;
		private static CnNameCaseList mNameCaseList;

		public string ToTitleCase(string inputString)
		{
			return CnNameCaseManager.ToTitleCase(inputString, this.session);
		}

		/// <summary>
		/// Null input returns null. Splits on CR and LF and upper-cases any line containing a
		/// postcode-like pattern anywhere, e.g. "flat ab1 2cd" becomes "FLAT AB1 2CD". Other lines
		/// are title-cased, e.g. "high street" becomes "High Street".
		/// </summary>
		public static string ToTitleCase(string inputString, PersistenceSession theSession)
		{
			if (inputString == null)
			{
				return null;
			}

			//
			//This method takes in a string and returns it converting it to title case and enforcing
			//special words to be actual case, it also converts postcodes to
			//UpperCase using some regex hack.
			//
			//convert everything to UpperCase first so we have a consistant string
			inputString = inputString.ToUpper();

			//Convert to title case
			inputString = inputString.ToLower();

			//get the culture and textinfo (for title casing)
			CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Title casing follows the current thread's culture, so results can differ between
			// threads.
			TextInfo myTI = ci.TextInfo;

			//Capitalise each string within the enhanced address
			string[] enhancedAddressSections = inputString.Split(new string[] {"\r\n", "\r", "\n"}, StringSplitOptions.None);

			string replacementString = "";

			for (int iCounter=0; iCounter < enhancedAddressSections.Length; iCounter++)
			{
				//Put in some regex hard coded stuff
				//the '.' at the end is important
				if (Regex.IsMatch(enhancedAddressSections[iCounter],@"[a-z][a-z]\d\s\d[a-z][a-z]") || 
					Regex.IsMatch(enhancedAddressSections[iCounter],@"[a-z][a-z]\d\d\s\d[a-z][a-z]") || 
					Regex.IsMatch(enhancedAddressSections[iCounter],@"[a-z][a-z]\d\s\d[a-z][a-z].") || 
					Regex.IsMatch(enhancedAddressSections[iCounter],@"[a-z][a-z]\d\d\s\d[a-z][a-z]."))
				{
					enhancedAddressSections[iCounter] = enhancedAddressSections[iCounter].ToUpper();
				}
				else
				{
					enhancedAddressSections[iCounter] = myTI.ToTitleCase(enhancedAddressSections[iCounter]);
				}

				// Every line, including the last, gets CR LF appended.
				replacementString += enhancedAddressSections[iCounter] + '\r' + '\n';
			}

			inputString = replacementString;
			// Trim removes the final CR LF along with any outer spaces.
			inputString = inputString.Trim();  //We need to remove trailing spaces
			//Get the name case list as a static variable
			mNameCaseList = CnNameCaseManager.GetCnNameCaseList(theSession);
			//Go through the list - the upper case word will be in Upper Case
			//and the actual word will be the string with correct case
			foreach (CnNameCase objName in mNameCaseList)
			{
				//Only do the replace if both values are not null.
				if (objName.UpperCaseWord != null && objName.ActualWord != null)
				{
					//do the replacement
					inputString = Regex.Replace(inputString, Regex.Escape(objName.UpperCaseWord), m => objName.ActualWord, RegexOptions.IgnoreCase);
				}
            }

			return inputString;
		}

		private CnNameCaseManager()
		{
		}

		/// <summary>
		/// When constructing this manager we force the developer to specify a valid
		/// database connection as in some cases name cases will need to be built from
		/// the database, and not from cached values (first instance only)
		/// </summary>
		/// <param name="session"></param>
		public CnNameCaseManager(PersistenceSession session)
		{
			// Only the instance ToTitleCase uses this session; the static methods take their own.
			this.session = session;
		}

		/// <summary>
		/// Returns an array list of cached name case conversion values. If the cache
		/// is not yet populated, the cache will be initialised with values retrieved
		/// from the database
		/// </summary>
		/// <returns></returns>
		public static CnNameCaseList GetCnNameCaseList(PersistenceSession session)
		{
			// The list is loaded once and then kept for the life of the process.
			if (mNameCaseList == null)
			{
				mNameCaseList = GetCnNameCaseListFromDb(session);
			}

			return mNameCaseList;
		}

		/// <summary>
		/// Always queries and overwrites the static list, so calling it refreshes what
		/// GetCnNameCaseList returns.
		/// </summary>
		public static CnNameCaseList GetCnNameCaseListFromDb(PersistenceSession session)
		{
			//Create the list to hold the name cases
			CnNameCaseList objReturnList = new CnNameCaseList();

			string strSelStmt = "SELECT * FROM CNNAMECASE";

			System.Collections.ArrayList aList = session.RetrieveObjectList(strSelStmt, typeof(GALRENO.CentralServices.CN.CnNameCase));

			foreach(GALRENO.CentralServices.CN.CnNameCase objCase in aList)
			{
				objReturnList.Add(objCase);
			}

			mNameCaseList = objReturnList;

			return objReturnList;
		}
	}
}
