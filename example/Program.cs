// Example: a few of the library's calls on the database that run-tests.sh sets up (alias UNIFORM in App.config).
using System;
using GALRENO.CentralServices;
using GALRENO.CentralServices.CN;
using GALRENO.Persistence;

class Program
{
	static void Main()
	{
		// One session, opened on the alias UNIFORM, serves every call below and is disposed when
		// the block ends.
		using (PersistenceSession session = new PersistenceSession("UNIFORM"))
		{
			// The name ends in the year's last two digits, so a year ending in 26 gives EXAMPLE26.
			string counter = "EXAMPLE" + DateTime.Today.ToString("yy");
			Console.WriteLine("Counter routine, " + counter + ": " + ReferenceValueGenerator.GetAndIncrementCounterValue(session, counter));
			// CnCounter takes the name first and the session second, the reverse of the call
			// above.
			Console.WriteLine("CnCounter, next " + counter + ": " + CnCounter.GetNextCounterValue(counter, session));
			DateTime due = WorkingDaysCalculator.DateAddWorkingDays(DateTime.Today, 10, session.DatabaseID);
			Console.WriteLine("10 working days from today: " + due.ToString("ddd dd MMM yyyy"));
			Console.WriteLine("Working days until then: " + WorkingDaysCalculator.DateDiffWorkingDays(DateTime.Today, due, session.DatabaseID));
			// CR LF breaks in the result print as " / ", keeping the address on one line.
			Console.WriteLine("Name case: " + CnNameCaseManager.ToTitleCase("12 high street\nlondon sw1 2ab", session).Replace("\r\n", " / "));
		}
	}
}
