using System;
using GALRENO.UniformAppServices;
using GALRENO.Persistence;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Initial Values Generator is used to create Initial Values objects.  Our first
	/// obligation is to build a process or strategy for (1) revelation of software
	/// owners' initial value set assignments, and (2) production of initial value
	/// set objects for the Central inquiry facility.
	/// </summary>
	public class InitialValuesGenerator
	{
		/// <summary>
		/// Private InitialValuesGenerator constructor as all methods are
		/// implemented as static members.  There is no reason to allow
		/// instantiation.
		/// </summary>
		private InitialValuesGenerator() {}

		/// <summary>
		/// Must return one Initial Value Set object per system key.  If for
		/// any reason the value keys cannot be supplied, we should at least
		/// permit the retrieval of any Initial Value Sets for this key.
		/// </summary>
		/// <param name="session">PersistenceSession object</param>
		/// <param name="strSetName">Set name</param>
		/// <param name="strKeyValue">Attribute key value</param>
		/// <returns>
		/// MatchedValueSet object containing an Initial Value Set and Key.
		/// </returns>
		public static MatchedValueSet GetMatchedValueSet(PersistenceSession session, string strSetName, string strKeyValue)
		{
			if (session == null)
				throw new ArgumentNullException("session");
			if (strSetName == null)
				throw new ArgumentNullException("strSetName");

			// The set name is upper-cased once and reused in every query, so set names match
			// case-insensitively against UPPER(SETNAME).
			string strSetNameSqlString = SqlFormatter.WrapStringWithApostrophes(strSetName.ToUpper());

			string strSql = "SELECT * FROM CNIVALTAB WHERE UPPER(SETNAME)=" + strSetNameSqlString;
			CnInitialValueSet set = (CnInitialValueSet)session.RetrieveObject(strSql, typeof(CnInitialValueSet));
			// With no set row the caller gets null, never a MatchedValueSet with a null Set.
			if (set == null)
				return null;

			//Get key that matches value for this Set
			CnInitialValueKey key = null;
			// A null key value skips the exact lookup and goes straight to the 'ANY' key. VALUE is
			// compared without UPPER, so this match is case-sensitive.
			if (strKeyValue != null)
			{
				strSql = "SELECT * FROM CNIVALKEY WHERE UPPER(SETNAME)=" + strSetNameSqlString
					+ " AND VALUE =" + SqlFormatter.WrapStringWithApostrophes(strKeyValue);
				key = (CnInitialValueKey)session.RetrieveObject(strSql, typeof(CnInitialValueKey));
			}

			//If key is still null, try to get a "Default" key for this set
			if (strKeyValue == null || key == null)
			{
				// This falls back to the key row whose VALUE is the literal 'ANY'. If that row is
				// missing too, key stays null.
				strSql = "SELECT * FROM CNIVALKEY WHERE UPPER(SETNAME)=" + strSetNameSqlString
					+ " AND VALUE='ANY'";
				key = (CnInitialValueKey)session.RetrieveObject(strSql, typeof(CnInitialValueKey));
			}

			// Key may be null here. GetValue then returns null for every name instead of throwing.
			return new MatchedValueSet(set, key);
		}

		/// <summary>
		/// Returns the Initial Value Set belonging to the passed set name
		/// together with a key of that set.  If no key is found, the
		/// "ANY" key of the set is used.
		/// </summary>
		/// <param name="session">PersistenceSession object</param>
		/// <param name="strSetName">Set name</param>
		/// <returns>
		/// MatchedValueSet object containing an Initial Value Set and Key.
		/// </returns>
		public static MatchedValueSet GetMatchedValueSet(PersistenceSession session, string strSetName)
		{
			if (session == null)
				throw new ArgumentNullException("session");
			if (strSetName == null)
				throw new ArgumentNullException("strSetName");

			string strSetNameSqlString = SqlFormatter.WrapStringWithApostrophes(strSetName.ToUpper());

			string strSql = "SELECT * FROM CNIVALTAB WHERE UPPER(SETNAME)=" + strSetNameSqlString;
			CnInitialValueSet set = (CnInitialValueSet)session.RetrieveObject(strSql, typeof(CnInitialValueSet));
			if (set == null)
				return null;
			
			//Get key that matches value for this Set
			CnInitialValueKey key = null;
			if (strSetName != null)
			{
				// With no key value, this uses whatever single key row RetrieveObject returns for
				// the set. The 'ANY' query below only runs when the set has no key rows at all.
				strSql = "SELECT * FROM CNIVALKEY WHERE UPPER(SETNAME)=" + strSetNameSqlString;
				key = (CnInitialValueKey)session.RetrieveObject(strSql, typeof(CnInitialValueKey));
			}

			//If key is still null, try to get a "Default" key for this set
			if (strSetName == null || key == null)
			{
				strSql = "SELECT * FROM CNIVALKEY WHERE UPPER(SETNAME)=" + strSetNameSqlString
					+ " AND VALUE='ANY'";
				key = (CnInitialValueKey)session.RetrieveObject(strSql, typeof(CnInitialValueKey));
			}

			return new MatchedValueSet(set, key);
		}
	}

    /// <summary>
    /// Provides configuration and value specifications according to a selected
    /// set name and key.  Further provides end user interface to obtain exact
    /// matching set and key attributes for supplied values.
    /// </summary>
    public class MatchedValueSet
    {
        /// <summary>
        /// Initial Value Set Name
        /// </summary>
        public CnInitialValueSet Set;

        /// <summary>
        /// Initial Value Set Key Names
        /// </summary>
        public CnInitialValueKey Key;

        /// <summary>
        /// keyValues builds this on first access and then keeps it. It is not rebuilt if Key is
        /// replaced afterwards.
        /// </summary>
        private string[,] m_values;

        /// <summary>
        /// Default constructor with parameters.  If the value key is null,
        /// the match did not occur.
        /// </summary>
        /// <param name="initSet">Desired Initial Value Set</param>
        /// <param name="initKey">Matching Key for Supplied Value</param>
        public MatchedValueSet(CnInitialValueSet initSet, CnInitialValueKey initKey)
        {
            Set = initSet;
            Key = initKey;
        }

        /// <summary>
        /// When items within the key repeat according to the Set Name,
        /// number of initial value lists per single key should be available.
        /// ValueCount is the number of initial value slots per initial value
        /// list.  This property is mainly used in conjunction with RepeatingIndex.
        /// </summary>
        public int ValueCount
        {
            get
            {
                if (keyValues == null)
                    return 0;
                // Dimension 1 is the number of slots per list. It is zero when there is no key or
                // value list.
                return keyValues.GetLength(1);
            }
        }

        /// <summary>
        /// When an Initial Value Key repeats, the ValueCount property
        /// provides the total number of initial value slots per list.
        /// The RepeatCount property provides the number of repeating
        /// initial value lists for a given INITIAL VALUE SET.
        /// </summary>
        public int RepeatCount
        {
            get
            {
                if (keyValues == null)
                    return 0;
                // Dimension 0 is the number of repeating lists. It is zero when there is no key or
                // value list.
                return keyValues.GetLength(0);
            }
        }

        /// <summary>
        /// Returns an initial value for the passed RepeatingIndex and
        /// KeyName.  The RepeatingIndex is mostly used when there are
        /// can be multiple values per initial value key.  The key name is
        /// a constant for initial value set.
        /// </summary>
        /// <param name="iRepeatIndex">Zero Base Index</param>
        /// <param name="strName">String alphabetical descriptor of key</param>
        /// <returns>Exact value found in the AttributeKey object, if possible, otherwise NULL</returns>
        public string GetValue(int iRepeatIndex, string strName)
        {
            // A failed match (no set or no key) yields null rather than an exception.
            if (Set == null || Key == null)
                return null;
            if (iRepeatIndex < 0)
                throw new ArgumentException("Repeat index must be greater than or equal to zero.",
                    "iRepeatIndex");
            if (iRepeatIndex >= RepeatCount)
                throw new ArgumentException("Repeat index cannot be greater than the number of"
                    + " repeating value lists in the key.", "iRepeatIndex");
            // This throws UniformException when the set has no names or strName is not among them.
            int iPos = getNameIndex(strName);
            return GetValue(iRepeatIndex, iPos);
        }

        /// <summary>
        /// Positions index the array directly, so one outside its bounds throws
        /// IndexOutOfRangeException. With no value list the result is null.
        /// </summary>
        public string GetValue(int iRepeatIndex, int iValuePos)
        {
            if (keyValues == null)
                return null;
            return keyValues[iRepeatIndex, iValuePos];
        }

        /// <summary>
        /// The match is exact and case-sensitive. With duplicate names the first position wins.
        /// </summary>
        private int getNameIndex(string strName)
        {
            string[] strNames = Set.Names;
            if (strNames == null)
                throw new UniformException("The InitialValueSet does not contain any names.  Ensure that this Set exists in the database and has been retrieved.");
            bool bFound = false;
            int iPos = 0;
            for (int i = 0; i < strNames.Length; i++)
            {
                if (strNames[i] == strName)
                {
                    iPos = i;
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
                throw new UniformException("The KeyName \"" + strName + "\" does not exist in this Initial Value Set.");
            return iPos;
        }

        private string[,] keyValues
        {
            get
            {
                if (Key == null || Key.ValueList == null)
                    return null;
                if (m_values == null)
                    m_values = getInitValuesArrayFromValueList();
                return m_values;
            }
        }

        /// <summary>
        /// This parses Key.ValueList into a [list, slot] grid. The list is split on the separator.
        /// A segment ending in the repeat marker is a value, and any other segment closes a list.
        /// The width is the index of the first closing segment and the height is the number of
        /// closing segments, so every list must have the same slot count. Example: the segments
        /// "a"+marker, "b"+marker, "", "c"+marker, "d"+marker, "" have closing segments at 2 and 5.
        /// That gives a 2 x 2 grid {a,b},{c,d}.
        /// </summary>
        private string[,] getInitValuesArrayFromValueList()
        {
            //Repeat marker char
            char repeatMarker = (char)21;
            //Attribute separator char
            char attSep = (char)27;
            int iListCount = 0;
            int iValuesPerList = 0;
            string[] strSegments = Key.ValueList.Split(attSep);
            System.Collections.ArrayList valueList = new System.Collections.ArrayList();
            for (int i = 0; i < strSegments.Length; i++)
            {
                string strVal = null;
                if (strSegments[i].EndsWith(repeatMarker.ToString()))
                {
                    strVal = strSegments[i];
                    strVal = strVal.Remove(strVal.Length - 1, 1);
                    // An empty slot is stored as null, so GetValue returns null for it.
                    if (strVal == "")
                        strVal = null;
                    valueList.Add(strVal);
                }
                else
                {
                    if (iValuesPerList == 0)
                        iValuesPerList = i;
                    iListCount++;
                }
            }

            string[,] initValuesArray = new string[iListCount, iValuesPerList];
            int j = 0;
            int k = 0;
            foreach (string strValue in valueList)
            {
                // Values fill the grid row by row, and a new list starts after every iValuesPerList
                // values.
                if (j != 0 && j % (iValuesPerList) == 0 && j >= (iValuesPerList))
                {
                    k++;
                    j = 0;
                }
                initValuesArray[k, j] = strValue;
                j++;
            }
            return initValuesArray;
        }
    }
}
