using System;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;
using GALRENO.Persistence.UniformSession;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for CN_COUNTER.
	/// </summary>
	public class CnCounter
	{
		/// <summary>
		/// Maps a CNCOUNTER row. Value and Limit are nullable decimals, and callers cast Value to
		/// int.
		/// </summary>
		private string mName;
		private NullableTypes.NullableDecimal mValue;
		private NullableTypes.NullableDecimal mLimit;

		public string U_VERSION;

		public string Name
		{
			get{return this.mName;}
			set{mName = value;}
		}
		public NullableTypes.NullableDecimal Value
		{
			get{return this.mValue;}
			set{mValue = value;}
		}
		public NullableTypes.NullableDecimal Limit
		{
			get{return this.mLimit;}
			set{mLimit = value;}
		}

        /// <summary>
        /// Number counter support. Returns the next available number for the named counter. No caching is done.
        /// </summary>
        /// <param name="counterName">The name of the counter as used in the database (CN_COUNTER.NAME)</param>
        /// <param name="persistence">Provides access to the correct database</param>
        /// <returns>The next value for the supplied counter name. The new value is stored in the database.</returns>
        public static int GetNextCounterValue(string counterName, PersistenceSession persistence)
        {
            // Quotes are doubled to keep the name inside the literal. A null name looks for an
            // empty counter name.
            String selStmt = "SELECT * FROM CNCOUNTER WHERE CNTRNAME ='" + (counterName == null ? "" : counterName.Replace("'", "''")) + "'";
            SelectStatement counterSelect = new SelectStatement();
            counterSelect.UseLiteralSQL(selStmt);

            CnCounter counter = (CnCounter)persistence.RetrieveObject(counterSelect, typeof (CnCounter));
            if (counter == null)
            {
                throw new UniformAppServices.RecordDoesNotExistException("There is no CNCOUNTER with a CNTRNAME of \"" + counterName + "\".");
            }
            // The stored value and the returned value are the same: 41 in the table becomes 42,
            // both stored and returned. Limit is not consulted.
            counter.Value = counter.Value + 1;

            // Save the new value to the database.
            persistence.UpdateObject(counter);

            // Return the new value.
            return (int) counter.Value;
        }
	}
}
