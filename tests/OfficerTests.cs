// Officers through CnOfficerCodeManager on the database.
using System;
using System.Linq;
using GALRENO.CentralServices.CN;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class OfficerTests
	{
		/// <summary>A new officer (rate 20, on-cost 25 %, car allowance 1400, mileage 0.5), in the team when one is given.</summary>
		static string NewOfficer(string team)
		{
			string code = TestDb.Unique("O");
			TestDb.Exec("insert into CNOFFICER (OFFCODE, TITLE, SURNAME, HOURLYRATE, ONCOSTPERCENTAGE, CARALLOWANCE, MILAGERATE) "
				+ "values (@p0, 'Mr', 'Smith', 20, 25, 1400, 0.5)", code);
			if (team != null)
				TestDb.Exec("insert into CNTEAMOFFR (TEAMCODE, OFFCODE) values (@p0, @p1)", team, code);
			return code;
		}

		[Fact]
		public void OfficerCodesAreValidatedAloneAndInATeam()
		{
			string team = TestDb.Unique("T");
			string member = NewOfficer(team), other = NewOfficer(null), unknown = TestDb.Unique("NO");
			using (var session = TestDb.Session())
			{
				// An empty code passes validation. An unknown code throws, and the exception
				// carries the code.
				CnOfficerCodeManager.ValidateCnOfficerCodeValue(session, "");
				CnOfficerCodeManager.ValidateCnOfficerCodeValue(session, other);
				Assert.Equal(unknown, Assert.Throws<InvalidCnOfficerCodeValueException>(() => CnOfficerCodeManager.ValidateCnOfficerCodeValue(session, unknown)).OfficerCode);

				CnOfficerCodeManager.ValidateCnOfficerCodeValueByTeamCode(session, team, member);
				// A valid officer who is not in the team throws, and the exception carries the
				// team code. An empty team code throws ArgumentException instead.
				var ex = Assert.Throws<InvalidCnOfficerCodeValueException>(() => CnOfficerCodeManager.ValidateCnOfficerCodeValueByTeamCode(session, team, other));
				Assert.Equal(team, ex.TeamCode);
				Assert.Throws<ArgumentException>(() => CnOfficerCodeManager.ValidateCnOfficerCodeValueByTeamCode(session, "", member));
				Assert.True(CnOfficerCodeManager.CnOfficerBelongsToOfficerTeam(session, team, member));
				Assert.False(CnOfficerCodeManager.CnOfficerBelongsToOfficerTeam(session, team, other));
			}
		}

		[Fact]
		public void OfficersAreFoundByCodeAndByTeam()
		{
			string team = TestDb.Unique("T");
			string first = NewOfficer(team), second = NewOfficer(team);
			NewOfficer(null);
			using (var session = TestDb.Session())
			{
				CnOfficer officer = CnOfficerCodeManager.GetCnOfficerByOfficerCode(session, first);
				// Name joins title and surname with single spaces, skipping the missing first
				// name.
				Assert.Equal("Mr Smith", officer.Name);
				Assert.Equal(20m, officer.HourlyRate.Value);
				Assert.Null(CnOfficerCodeManager.GetCnOfficerByOfficerCode(session, ""));
				string longName = TestDb.Unique("L");
				TestDb.Exec("insert into CNOFFICER (OFFCODE, TITLE, FIRSTNAME, SURNAME) values (@p0, 'Mr', @p1, @p2)", longName, new string('F', 30), new string('S', 29));
				// With a 30-character first name and a 29-character surname, Name is cut to
				// 3+30+1+26 = 60 characters, trimming the surname.
				Assert.Equal("Mr " + new string('F', 30) + " " + new string('S', 26), CnOfficerCodeManager.GetCnOfficerByOfficerCode(session, longName).Name);
				Assert.Equal(new[] { first, second }.OrderBy(c => c), CnOfficerCodeManager.GetCnOfficersByTeamCode(session, team).Select(o => o.OfficerCode).OrderBy(c => c).ToArray());
				// An empty officer code or team code gives null rather than an exception.
				Assert.Null(CnOfficerCodeManager.GetCnOfficersByTeamCode(session, ""));
			}
		}

		[Fact]
		public void InspectionCostAddsMileageAndHoursAtTheOfficersRates()
		{
			string code = NewOfficer(null);
			using (var session = TestDb.Session())
			{
				var manager = new CnOfficerCodeManager(session);
				// The seeded officer's rates give 75 for these arguments. An officer code with no
				// row gives 0 rather than throwing.
				Assert.Equal(75m, manager.GetCnOfficerInspectionCost(session, code, "10", "2").Value);
				Assert.Equal(0m, manager.GetCnOfficerInspectionCost(session, TestDb.Unique("NO"), "10", "2").Value);
			}
		}
	}
}
