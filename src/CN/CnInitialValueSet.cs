using System;
using GALRENO.DataAccess;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Reresent CN Initial Value Set
	/// This is area specific Initial Value Set
	/// </summary>
	public class CnInitialValueSet
	{
		public string SetName;
		public string KeyName;
		public string KeyType;
		public decimal NoValue;
		public string ValueList;
		
		public string SubSys;
		public string Description;
		public TrueFalseCharField Repeat;

        public string U_VERSION;
		private string[] m_arrNames;
		/// <summary>
		/// Built from ValueList on first read and cached, so a later change to ValueList does not
		/// refresh it. Null while ValueList is null.
		/// </summary>
		public string[] Names
		{
			get
			{
				if(ValueList != null)
				{
					if(m_arrNames == null)
					{
						m_arrNames = getInitNamesArrayFromValueList();
					}
					return m_arrNames;
				}
				return null;
			}
		}

		private string[] getInitNamesArrayFromValueList()
		{
			char separator = (char)27;
			string[] lstNamesVals;
			int equalsIndex;
			// Entries are separated by character code 27, and each entry must contain "=".
			// Example: "A=1" and "B=2" joined by that character give Names {"A", "B"}.
			lstNamesVals = ValueList.Split(separator);

			// Now that we have a list of key=value pairs we split each on "=", taking the key only
			for(int i = 0; i < lstNamesVals.Length; i++)
			{
				equalsIndex = lstNamesVals[i].IndexOf("=");
				lstNamesVals[i] = lstNamesVals[i].Substring(0, equalsIndex);
			}

			return lstNamesVals;
		}
	}
}
