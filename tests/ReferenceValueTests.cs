// Reference values through ReferenceValueGenerator, with the syntax and counter in SCCNTRNAME.
using System;
using System.Reflection;
using GALRENO.CentralServices.SC;
using GALRENO.Persistence.ORMetadata;
using GALRENO.UniformAppServices;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>
	/// Each test builds its own case types and counters under TestDb.Unique names, so rows left by
	/// other runs do not change the expected values.
	/// </summary>
	public class ReferenceValueTests
	{
		static readonly string Year = DateTime.Today.Year.ToString();
		/// <summary>
		/// The financial year here starts in April: from January to March it is the previous
		/// calendar year.
		/// </summary>
		static readonly string FinancialYear = (DateTime.Today.Month < 4 ? DateTime.Today.Year - 1 : DateTime.Today.Year).ToString();

		internal static void SetCounter(string name, long value)
		{
			// This is an upsert, so the counter is set to exactly this value whether or not its
			// row already exists; excluded is the row the insert proposed.
			TestDb.Exec("insert into CNCOUNTER (CNTRNAME, CNTRVALUE) values (@p0, @p1) on conflict (CNTRNAME) do update set CNTRVALUE = excluded.CNTRVALUE", name, value);
		}

		static object Stored(string counter)
		{
			// The assertions compare this with a decimal, so the column comes back boxed as a
			// decimal.
			return TestDb.Scalar("select CNTRVALUE from CNCOUNTER where CNTRNAME = @p0", counter);
		}

		/// <summary>A new case type of module RVA with an SCCNTRNAME row of the syntax and counter (set to value when named).</summary>
		internal static string NewCaseType(string syntax, string counter, long value)
		{
			string caseType = TestDb.Unique("T");
			// A null counter leaves CNCOUNTER alone and stores a null CNTRNAME, for syntaxes that
			// have no counter token.
			if (counter != null)
				SetCounter(counter, value);
			TestDb.Exec("insert into SCCNTRNAME (KEYVAL, SUBSYS, RECCLASS, CNTRNAME, REFVALSYNTAX) values (@p0, 'RVA', @p1, @p2, @p3)",
				TestDb.Unique("K"), caseType, counter, syntax);
			return caseType;
		}

		static UniformReferenceValuePrimaryKey Key(string module)
		{
			// The generator reads the case type from the member of this name and kind on the
			// object it is given, and finds the SCCNTRNAME row under ModuleCode.
			return new UniformReferenceValuePrimaryKey { ModuleCode = module, CaseTypeMemberName = "CaseType", CaseTypeMemberType = MemberTypes.Field };
		}

		[Fact]
		public void ReferenceValueExpandsTheSyntaxOfTheCaseTypesRow()
		{
			string counter = TestDb.Unique("C");
			// Trace: ^4Y is the calendar year, ^Z the last two digits of the financial year, and
			// ^3T the first three characters of the case type. ^7C is the counter advanced from 41
			// to 42 and padded to seven digits, 0000042.
			string caseType = NewCaseType("^4Y-^Z/^3T/^7C", counter, 41);
			using (var session = TestDb.Session())
			{
				Assert.Equal(Year + "-" + FinancialYear.Substring(2) + "/" + caseType.Substring(0, 3) + "/0000042",
					ReferenceValueGenerator.MakeNewUniformReferenceValue(session, Key("RVA"), new PkCase { CaseType = caseType }));
				Assert.Equal(42m, Stored(counter));
			}
		}

		[Fact]
		public void ModulesAnyRowThenTheDefaultSyntaxAreTheFallbacks()
		{
			string yy = Year.Substring(2), caseType = TestDb.Unique("T");
			// Clears RVD entirely and the ANY row of RVA, so that only the rows inserted below
			// decide the fallbacks.
			TestDb.Exec("delete from SCCNTRNAME where SUBSYS = 'RVD' or (SUBSYS = 'RVA' and RECCLASS = 'ANY')");
			TestDb.Exec("insert into SCCNTRNAME (KEYVAL, SUBSYS, RECCLASS, CNTRNAME, REFVALSYNTAX) values (@p0, 'RVA', 'ANY', 'RVAANY', 'ANY^C')", TestDb.Unique("K"));
			SetCounter("RVAANY", 6);
			SetCounter("RVDREC" + yy, 41);
			using (var session = TestDb.Session())
			{
				// This case type has no row of its own, so the ANY row of RVA is used. Its counter
				// goes from 6 to 7, and a ^C with no width gives five digits.
				Assert.Equal("ANY00007", ReferenceValueGenerator.MakeNewUniformReferenceValue(session, Key("RVA"), new PkCase { CaseType = caseType }));
				// RVD has no rows at all, so the default syntax is expected: the two-digit year, a
				// five-digit counter from RVDREC plus that year, then the case type.
				Assert.Equal(yy + "/00042/" + caseType, ReferenceValueGenerator.MakeNewUniformReferenceValue(session, Key("RVD"), new PkCase { CaseType = caseType }));
				Assert.Equal(42m, Stored("RVDREC" + yy));
			}
		}

		[Fact]
		public void CounterNameSyntaxCapsWidthsKeepsRightmostDigitsAndAdvancesPerCounter()
		{
			string counter = TestDb.Unique("C");
			SetCounter(counter, 1234566);
			var name = new CounterName { CntrName = counter, RefValSyntax = "^6Y^3C^12C" };
			using (var session = TestDb.Session())
			{
				// Trace from 1234566: ^6Y gives only the four year digits. ^3C advances to 1234567
				// and keeps its rightmost 567. ^12C advances again to 1234568, shown as nine
				// digits, 001234568. So each ^C takes its own number.
				Assert.Equal(Year + "567001234568", ReferenceValueGenerator.MakeNewUniformReferenceValue(session, name, new PkCase()));
				Assert.Equal(1234568m, Stored(counter));
				name.RefValSyntax = "^T-^C";
				// The overload that takes a case type fills ^T with FUL, and the plain ^C keeps
				// the five rightmost digits of 1234569.
				Assert.Equal("FUL-34569", ReferenceValueGenerator.MakeNewUniformReferenceValue(session, name, "FUL", new PkCase()));
				// Without a case type, ^T expands to nothing here rather than throwing.
				Assert.Equal("-34570", ReferenceValueGenerator.MakeNewUniformReferenceValue(session, name, new PkCase()));
			}
		}

		[Fact]
		public void EmptyOrLongValuesAndANullCaseTypeAreRefused()
		{
			// The fixed text after the case type is alone 21 characters long, and the value it
			// builds is expected to be refused.
			string tooLong = NewCaseType("^T-0123456789ABCDEFGHIJ", null, 0);
			using (var session = TestDb.Session())
			{
				Assert.Throws<UniformException>(() => ReferenceValueGenerator.MakeNewUniformReferenceValue(session, Key("RVA"), new PkCase { CaseType = tooLong }));
				// Through a primary key, a missing case type is refused.
				Assert.Throws<UniformException>(() => ReferenceValueGenerator.MakeNewUniformReferenceValue(session, Key("RVA"), new PkCase()));
				var name = new CounterName { CntrName = TestDb.Unique("C"), RefValSyntax = "^T" };
				// A syntax of ^T alone, with no case type, yields an empty value, which is
				// refused.
				Assert.Throws<UniformException>(() => ReferenceValueGenerator.MakeNewUniformReferenceValue(session, name, new PkCase()));
			}
		}

		[Fact]
		public void UserValueIsKeptOnlyWhenNoRowHoldsItAndANewOneIsMadeWithout()
		{
			KeyTests.Tables();
			string taken = TestDb.Unique("R"), mine = TestDb.Unique("R");
			TestDb.Exec("insert into TKCASE (KEYVAL, REFVAL) values (@p0, @p1)", TestDb.Unique("K"), taken);
			string caseType = NewCaseType("SR^C", TestDb.Unique("C"), 0);
			// This is the PkCase member map for the REFVAL column; it tells SetReferenceValue
			// where the value is held.
			MemberToColumnMap refVal = ORMetadataServer.GetClassToDbMap(typeof(PkCase)).GetMemberMapByColumnName("REFVAL", null);
			using (var session = TestDb.Session())
			{
				// A user value that no TKCASE row holds comes back unchanged, and one already held
				// throws. With no user value, one is made from the SR^C row of the case type, its
				// counter going from 0 to 1.
				Assert.Equal(mine, ReferenceValueGenerator.SetReferenceValue(session, refVal, new PkCase { RefVal = mine }));
				Assert.Throws<UniformException>(() => ReferenceValueGenerator.SetReferenceValue(session, refVal, new PkCase { RefVal = taken }));
				Assert.Equal("SR00001", ReferenceValueGenerator.SetReferenceValue(session, refVal, new PkCase { CaseType = caseType }));
			}
		}
	}
}
