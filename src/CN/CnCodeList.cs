/*
 * Holds a named code list with its entries and answers lookups against them. CodeValues is an
 * ArrayList whose items are cast to CnCode as each lookup scans it in order. A scan stops at the
 * first entry whose CodeValue equals the input under case-sensitive string equality.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for CodeList.
	/// </summary>
	public class CnCodeList
	{
		public bool ShowsHistoricCodeValues;
		public string ListName; 
		public string ListText; 
		/// <summary>
		/// Starts as an empty list; the lookups also accept it being set to null and then find no
		/// match.
		/// </summary>
		public ArrayList CodeValues = new ArrayList();
        public string CategoryField; 
        public string U_VERSION;

		// retrieve a CodeItem from the list based on Value matching

		public CnCode GetCnCodeFromList(string strCodeValue)
		{
			// Null is rejected, but an empty string is searched for normally, whereas
			// CodeValueExistsInList rejects both.
			if(strCodeValue == null)
				throw new ArgumentNullException("strCodeValue");
			CnCode codeItem = null;
			if(CodeValues != null && CodeValues.Count > 0)
			{
				foreach(CnCode ci in CodeValues)
				{
					if(ci.CodeValue == strCodeValue)
					{
						codeItem = ci;
						break;
					}
				}
			}
			// Null when nothing matches; with duplicate values the first entry wins.
			return codeItem;
		}

		public bool CodeValueExistsInList(string strCodeValue)
		{
			if(StringUtils.StringIsNullOrEmpty(strCodeValue))
				throw new ArgumentNullException("strCodeValue");
			bool bValueFound = false;
			if(CodeValues != null && CodeValues.Count > 0)
			{
				foreach(CnCode codeItem in CodeValues)
				{
					if(codeItem.CodeValue == strCodeValue)
					{
						bValueFound = true;
						break;
					}
				}
			}
			return bValueFound;
		}

        /// <summary>
        /// An entry matches if its category equals categoryCode exactly or it has no category. With
        /// category X, an entry with CodeCat X or an empty CodeCat matches, and one with CodeCat Y
        /// does not.
        /// </summary>
        public bool CodeValueExistsInList(string strCodeValue, string categoryCode)
        {
            if (StringUtils.StringIsNullOrEmpty(strCodeValue))
                throw new ArgumentNullException("strCodeValue");
            // A blank category becomes ANY, which must then match CodeCat literally.
            if (StringUtils.StringIsNullOrEmpty(categoryCode))
                categoryCode = "ANY";
            bool bValueFound = false;
            if (CodeValues != null && CodeValues.Count > 0)
            {
                foreach (CnCode codeItem in CodeValues)
                {
                    if ((codeItem.CodeValue == strCodeValue) && (codeItem.CodeCat == categoryCode))
                    {
                        bValueFound = true;
                        break;
                    }
                    else if ((codeItem.CodeValue == strCodeValue) && (StringUtils.StringIsNullOrEmpty(codeItem.CodeCat)))
                    {
                        bValueFound = true;
                        break;
                    }
                }
            }
            return bValueFound;
        }
	}
}
