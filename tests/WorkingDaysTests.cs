// Working days and closure days through WorkingDaysCalculator and CnNonWorkDate on the database.
using System;
using GALRENO.CentralServices.CN;
using GALRENO.UniformAppServices;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class WorkingDaysTests
	{
		const string Db = TestDb.Alias;

		/// <summary>Closure rows of 2071-06 (Mon 1 .. Wed 10): Mon 1 and Thu 4 closed, Tue 9 not; the same on every run.</summary>
		static void Closures()
		{
			foreach (var c in new[] { Tuple.Create(1, "T"), Tuple.Create(4, "T"), Tuple.Create(9, "F") })
				TestDb.Exec("insert into CNNWDATE (NWDATE, NWDAY) values (@p0, @p1) on conflict (NWDATE) do update set NWDAY = excluded.NWDAY",
					new DateTime(2071, 6, c.Item1), c.Item2);
		}

		static DateTime June(int day, int hour = 9) { return new DateTime(2071, 6, day, hour, 0, 0); }

		[Fact]
		public void WorkingDaysAreAddedAndCountedSkippingWeekends()
		{
			// 2072-01-04 is a Monday; January 2072 has no closure days.
			DateTime mon = new DateTime(2072, 1, 4, 9, 0, 0);
			Assert.Equal(mon.AddDays(11), WorkingDaysCalculator.DateAddWorkingDays(mon.AddDays(2), 7, Db));
			Assert.Equal(mon.AddDays(8), WorkingDaysCalculator.DateAddWorkingDays(mon.AddDays(3), 3, Db));
			Assert.Equal(mon.AddDays(7), WorkingDaysCalculator.DateAddWorkingDays(mon.AddDays(5), 1, Db));
			Assert.Equal(mon.AddDays(11), WorkingDaysCalculator.DateAddWorkingDays(mon.AddDays(6), 5, Db));
			Assert.Equal(mon.AddDays(1), WorkingDaysCalculator.DateAddWorkingDays(mon.AddDays(4), -3, Db));
			Assert.Equal(mon.AddDays(-4), WorkingDaysCalculator.DateAddWorkingDays(mon.AddDays(1), -3, Db));

			Assert.Equal(7, WorkingDaysCalculator.DateDiffWorkingDays(mon, mon.AddDays(9), Db));
			Assert.Equal(0, WorkingDaysCalculator.DateDiffWorkingDays(mon, mon, Db));
			Assert.Equal(-1, WorkingDaysCalculator.DateDiffWorkingDays(mon.AddDays(1), mon, Db));
		}

		[Fact]
		public void ClosureDaysBetweenTheDatesAndTheirTimesCount()
		{
			Closures();
			// Mon 1 09:00 + 3 is Thu 4; the closure on Thu 4 moves it on; Mon 1 00:00 lies before the start.
			Assert.Equal(June(5), WorkingDaysCalculator.DateAddWorkingDays(June(1), 3, Db));
			// Mon 1 + 4 is Fri 5; the closure on Thu 4 moves it on to the next working day.
			Assert.Equal(June(8), WorkingDaysCalculator.DateAddWorkingDays(June(1), 4, Db));
			// Fri 5 - 3 is Tue 2; the closure on Thu 4 moves it back.
			Assert.Equal(June(1), WorkingDaysCalculator.DateAddWorkingDays(June(5), -3, Db));
			// Mon 1 09:00 to Wed 10 09:00 is 7 weekdays, less Thu 4.
			Assert.Equal(6, WorkingDaysCalculator.DateDiffWorkingDays(June(1), June(10), Db));
			// From Mon 1 00:00 to Wed 10 00:00 is 7 weekdays, less Mon 1 and Thu 4.
			Assert.Equal(5, WorkingDaysCalculator.DateDiffWorkingDays(June(1, 0), June(10, 0), Db));
		}

		[Fact]
		public void ClosureRecordOfADate()
		{
			Closures();
			using (var session = TestDb.Session())
			{
				Assert.Equal(TrueFalseFieldValue.True, CnNonWorkDate.GetNonWorkDateRecordFor(June(4, 0), session).IsNonWorkDay.Value);
				CnNonWorkDate open = CnNonWorkDate.GetNonWorkDateRecordFor(June(9, 0), session);
				Assert.Equal(June(9, 0), open.SpecifiedDate.Value);
				Assert.Equal(TrueFalseFieldValue.False, open.IsNonWorkDay.Value);
				Assert.Null(CnNonWorkDate.GetNonWorkDateRecordFor(June(5, 0), session));
			}
		}
	}
}
