// Counters in CNCOUNTER through CnCounter and the counter routine behind reference values.
using GALRENO.CentralServices.CN;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class CounterTests
	{
		/// <summary>
		/// Reads CNTRVALUE for the named counter straight from the table rather than through the
		/// library, so the asserts check what was really written.
		/// </summary>
		static object Stored(string name)
		{
			return TestDb.Scalar("select CNTRVALUE from CNCOUNTER where CNTRNAME = @p0", name);
		}

		[Fact]
		public void NextCounterValueIsStoredAndReturned()
		{
			string name = TestDb.Unique("C");
			// The row is seeded at 41, so the call must both return 42 and write 42 back into the
			// same row.
			TestDb.Exec("insert into CNCOUNTER (CNTRNAME, CNTRVALUE) values (@p0, 41)", name);
			using (var session = TestDb.Session())
				Assert.Equal(42, CnCounter.GetNextCounterValue(name, session));
			Assert.Equal(42m, Stored(name));
		}

		[Fact]
		public void CounterRoutineStartsANewCounterAtOneAndAdvancesTheSameRows()
		{
			string name = TestDb.Unique("C");
			using (var session = TestDb.Session())
			{
				// A name with no row starts at 1, and the routine returns its value as a string.
				// It advances the same CNCOUNTER row that CnCounter uses: after "1" and "2" the
				// stored value is 2, CnCounter then gives 3, and the routine gives "4".
				Assert.Equal("1", ReferenceValueGenerator.GetAndIncrementCounterValue(session, name));
				Assert.Equal("2", ReferenceValueGenerator.GetAndIncrementCounterValue(session, name));
				Assert.Equal(2m, Stored(name));
				Assert.Equal(3, CnCounter.GetNextCounterValue(name, session));
				Assert.Equal("4", ReferenceValueGenerator.GetAndIncrementCounterValue(session, name));
			}
		}
	}
}
