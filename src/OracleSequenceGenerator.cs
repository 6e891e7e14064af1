using System.Data;
using GALRENO.Persistence;
using GALRENO.Persistence.ORMetadata;
using GALRENO.DataAccess;

namespace GALRENO.CentralServices
{
	/// <summary>
	/// This Sequence generator for Oracle.  Note that this code
	/// is database-dependent.  In the future, we may want to
	/// consider how to handle this code to make it higher-level,
	/// but for now, this should do fine.
	/// </summary>
	public class OracleSequenceGenerator
	{
		/// <summary>
		/// Private OracleSequenceGenerator constructor as all methods are
		/// implemented as static members.  There is no reason to allow
		/// instantiation.
		/// </summary>
		private OracleSequenceGenerator() {}

		/// <summary>
		/// GetSequenceNextValue - get the next record in the sequence of the
		/// keyval in the given table.
		/// </summary>
		/// <param name="session">PersistenceSession object</param>
		/// <param name="rOraSeqKey">OracleSequencePrimaryKey object</param>
		/// <param name="strDatabaseID">A Database identifier</param>
		/// <returns>The Sequenced value as an object</returns>
		public static object GetSequenceNextValue(PersistenceSession session, OracleSequencePrimaryKey rOraSeqKey, string strDatabaseID)
		{
			// This runs on the session's transaction, and the sequence name goes into the
			// statement as it is. An Oracle nextval is consumed even if the transaction rolls
			// back, so generated keys can have gaps.
			string strCommand = "select " + rOraSeqKey.SequenceName + ".nextval as pkeyval from dual";
			return OleDbHelper.ExecuteScalar(session.Transaction, CommandType.Text, strCommand);
		}
	}
}
