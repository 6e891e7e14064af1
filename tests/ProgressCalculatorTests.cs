// Progress indicators through ProgressCalculator over a caller's IHasProgressIndic.
using System;
using GALRENO.UniformAppServices;
using NullableTypes;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>A caller's request with progress indicators; the targets start set so that clearing them shows.</summary>
	public class ProgressRequest : IHasProgressIndic
	{
		public bool TargetResponseTimeExceeded { get; set; }
		public string PeriodUntilTargetResponse { get; set; }
		public string TargetResponsePeriod { get; set; }
		public string TargetResolvePeriod { get; set; }
		public NullableDecimal ActualResponsePeriod { get; set; }
		public NullableDecimal ActualResolvePeriod { get; set; }
		public NullableDateTime ReceivedDateTimeForResponseTimeCalc { get; set; }
		public NullableDateTime ReceivedDateTimeForResolveTimeCalc { get; set; }
		public NullableDateTime ActualResolveDateTime { get; set; }
		public NullableDateTime ActualResponseDateTime { get; set; }
		/// <summary>
		/// The implicit conversion from DateTime makes these two non-null, so an IsNull assertion
		/// only passes when SetProgressValues writes null over them.
		/// </summary>
		public NullableDateTime TargetResponseDateTime { get; set; } = DateTime.MinValue;
		public NullableDateTime TargetResolveDateTime { get; set; } = DateTime.MinValue;
	}

	/// <summary>
	/// Each test runs the static ProgressCalculator calls against the database named by
	/// TestDb.Alias; the tests that count working days call Closure first so the closure-day row is
	/// in place.
	/// </summary>
	public class ProgressCalculatorTests
	{
		const string Db = TestDb.Alias;
		// 2071-06-15 is a Monday; Wed 2071-06-17 is a closure day.
		static readonly DateTime Received = new DateTime(2071, 6, 15, 9, 0, 0);

		static void Closure()
		{
			// Upserts the Wednesday after Received as a CNNWDATE row with NWDAY 'T'; the on
			// conflict clause lets every test call this again without a duplicate-key failure.
			TestDb.Exec("insert into CNNWDATE (NWDATE, NWDAY) values (@p0, 'T') on conflict (NWDATE) do update set NWDAY = 'T'", new DateTime(2071, 6, 17));
		}

		[Fact]
		public void TargetsAndElapsedPeriodsAreSetFromThePeriods()
		{
			Closure();
			// Worked case: H4 is four hours after Received, and X3 is expected four days later,
			// because three working days from the Monday end on the Friday once the closure
			// Wednesday is skipped. ActualResponsePeriod starts at 99 to show whether a call
			// touches it.
			var r = new ProgressRequest { TargetResponsePeriod = "H4", TargetResolvePeriod = "X3", ActualResponsePeriod = 99,
				ReceivedDateTimeForResponseTimeCalc = Received, ReceivedDateTimeForResolveTimeCalc = Received,
				ActualResponseDateTime = Received.AddHours(6.5), ActualResolveDateTime = Received.AddDays(8) };
			// With true, only the targets are expected to change: the 99 stays, and the unset
			// resolve period stays null.
			ProgressCalculator.SetProgressValues(r, true, Db);
			Assert.Equal(Received.AddHours(4), r.TargetResponseDateTime.Value);
			Assert.Equal(Received.AddDays(4), r.TargetResolveDateTime.Value);
			Assert.Equal(99m, r.ActualResponsePeriod.Value);
			Assert.True(r.ActualResolvePeriod.IsNull);

			// With false, the elapsed periods are filled in. 6.5 hours gives a whole 6. The eight
			// calendar days to the resolve date give 5, which is eight less a weekend and the
			// closure day.
			ProgressCalculator.SetProgressValues(r, false, Db);
			Assert.Equal(6m, r.ActualResponsePeriod.Value);
			Assert.Equal(5m, r.ActualResolvePeriod.Value);
		}

		[Fact]
		public void InvalidPeriodsOrMissingDatesGiveNullTargetsAndHoursOrNullPeriods()
		{
			// 'NULL' is not a period, while N1 is one minute.
			var r = new ProgressRequest { TargetResponsePeriod = "NULL", TargetResolvePeriod = "N1",
				ReceivedDateTimeForResponseTimeCalc = Received, ReceivedDateTimeForResolveTimeCalc = Received,
				ActualResponseDateTime = Received.AddDays(2), ActualResolveDateTime = Received.AddYears(2) };
			ProgressCalculator.SetProgressValues(r, false, Db);
			Assert.True(r.TargetResponseDateTime.IsNull);
			// There is no response target, yet the elapsed response period is still expected, in
			// hours: two days give 48.
			Assert.Equal(48m, r.ActualResponsePeriod.Value);
			Assert.Equal(Received.AddMinutes(1), r.TargetResolveDateTime.Value);
			// Two years hold over a million minutes, but 999999 is expected, so the period is held
			// at that value.
			Assert.Equal(999999m, r.ActualResolvePeriod.Value);

			// D2 is valid, Q5 has an unknown prefix, and no actual dates are given.
			r = new ProgressRequest { TargetResponsePeriod = "D2", TargetResolvePeriod = "Q5", ActualResponsePeriod = 1,
				ReceivedDateTimeForResponseTimeCalc = Received, ReceivedDateTimeForResolveTimeCalc = Received };
			ProgressCalculator.SetProgressValues(r, false, Db);
			Assert.Equal(Received.AddDays(2), r.TargetResponseDateTime.Value);
			Assert.True(r.TargetResolveDateTime.IsNull);
			// With no actual response date, the preset 1 is cleared to null rather than kept.
			Assert.True(r.ActualResponsePeriod.IsNull);

			// Only the resolve received date is given, so only the resolve target can be set.
			r = new ProgressRequest { TargetResponsePeriod = "H4", TargetResolvePeriod = "H4", ReceivedDateTimeForResolveTimeCalc = Received };
			ProgressCalculator.SetProgressValues(r, true, Db);
			Assert.True(r.TargetResponseDateTime.IsNull);
			Assert.Equal(Received.AddHours(4), r.TargetResolveDateTime.Value);
		}

		[Fact]
		public void PeriodTypesAreReadFromTheirPrefix()
		{
			string[] periods = { "N30", "H24", "X10", "D5", "W2", "M1", "Y1", "30" };
			// Each interval belongs to the period at the same index; a bare number falls back to
			// days, 'd'.
			string[] intervals = { "n", "h", "xw", "d", "ww", "m", "yyyy", "d" };
			for (int i = 0; i < periods.Length; i++)
				Assert.Equal(intervals[i], ProgressCalculator.GetPeriodType(periods[i]).IntervalType);
			Assert.Equal(30, ProgressCalculator.GetPeriodType("N30").PeriodDuration);
			Assert.Equal(30, ProgressCalculator.GetPeriodType("30").PeriodDuration);
			// Unknown prefixes and durations that are not numbers both throw here.
			// SetProgressValues, by contrast, leaves the target null for them.
			Assert.Throws<UniformException>(() => ProgressCalculator.GetPeriodType("Q5"));
			Assert.Throws<UniformException>(() => ProgressCalculator.GetPeriodType("Habc"));
		}

		[Fact]
		public void TimeRemainingIsToldAndFlaggedWhenAQuarterOrLessRemains()
		{
			Closure();
			// The trailing space is expected to be ignored. About 3.5 of the 24 hours remain, and
			// a part hour is counted up, so '4 hours' is shown. 3.5 is within a quarter of 24 (6
			// hours), so the flag is set.
			var r = new ProgressRequest { TargetResponsePeriod = "H24 ", ReceivedDateTimeForResponseTimeCalc = DateTime.Now.AddHours(-20.5) };
			ProgressCalculator.SetTimeRemaining(r, Db);
			Assert.Equal("4 hours", r.PeriodUntilTargetResponse);
			Assert.True(r.TargetResponseTimeExceeded);

			r.ReceivedDateTimeForResponseTimeCalc = DateTime.Now.AddHours(-23.5);
			ProgressCalculator.SetTimeRemaining(r, Db);
			// Half an hour left counts up to one, written in the singular.
			Assert.Equal("1 hour", r.PeriodUntilTargetResponse);

			r.ReceivedDateTimeForResponseTimeCalc = DateTime.Now.AddHours(-2.5);
			ProgressCalculator.SetTimeRemaining(r, Db);
			// Now 21.5 hours remain, more than a quarter, so '22 hours' is shown and the flag is
			// cleared.
			Assert.Equal("22 hours", r.PeriodUntilTargetResponse);
			Assert.False(r.TargetResponseTimeExceeded);

			r.TargetResponsePeriod = "Q5";
			ProgressCalculator.SetTimeRemaining(r, Db);
			// An unknown period leaves the previous text in place without throwing.
			Assert.Equal("22 hours", r.PeriodUntilTargetResponse);

			// D3 counts calendar days straight across the closure Wednesday, X3 skips it, and an
			// unknown Z1 returns the date unchanged.
			Assert.Equal(Received.AddDays(3), ProgressCalculator.AddPeriodToDate(Received, "D3", Db));
			Assert.Equal(Received.AddDays(4), ProgressCalculator.AddPeriodToDate(Received, "X3", Db));
			Assert.Equal(Received, ProgressCalculator.AddPeriodToDate(Received, "Z1", Db));
		}
	}
}
