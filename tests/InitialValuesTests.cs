// Initial values through InitialValuesGenerator and CnInitialValuesManager on the database.
using System;
using System.Collections;
using GALRENO.CentralServices.CN;
using GALRENO.UniformAppServices;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class InitialValuesTests
	{
		/// <summary>
		/// Sep separates entries in both name lists and value lists, and Rep ends each value.
		/// </summary>
		const char Sep = (char)27, Rep = (char)21;

		/// <summary>A set's name list: NAME=... entries joined by the separator.</summary>
		static string Names(params string[] names)
		{
			// Names("A", "B") gives "A=x", Sep, "B=x".
			return string.Join(Sep.ToString(), Array.ConvertAll(names, n => n + "=x"));
		}

		/// <summary>A key's value list: every value ends with the repeat marker, every list ends with an empty segment.</summary>
		static string Values(params string[][] lists)
		{
			// Values(["a1","b1"], ["a2",""]) gives a1+Rep, b1+Rep, "", a2+Rep, Rep, "". Each inner
			// list is one repeat, closed by its empty segment, so this key has a RepeatCount of 2.
			var segments = new System.Collections.Generic.List<string>();
			foreach (string[] list in lists)
			{
				foreach (string v in list)
					segments.Add(v + Rep);
				segments.Add("");
			}
			return string.Join(Sep.ToString(), segments);
		}

		static void AddKey(string set, string value, string valueList)
		{
			TestDb.Exec("insert into CNIVALKEY (SETNAME, VALUE, VALUELIST) values (@p0, @p1, @p2)", set, value, valueList);
		}

		[Fact]
		public void SetIsMatchedByNameWhateverItsCaseWithTheKeyOrItsAnyKey()
		{
			string set = TestDb.Unique("Iv");
			// The set is stored with its own case, and the lookup below passes it in lower case.
			TestDb.Exec("insert into CNIVALTAB (SETNAME, KEYNAME, VALUELIST) values (@p0, 'TYPE', @p1)", set, Names("A", "B"));
			AddKey(set, "K1", Values(new[] { "a1", "b1" }, new[] { "a2", "" }));
			AddKey(set, "ANY", Values(new[] { "a0", "b0" }));
			using (var session = TestDb.Session())
			{
				MatchedValueSet m = InitialValuesGenerator.GetMatchedValueSet(session, set.ToLower(), "K1");
				Assert.Equal(set, m.Set.SetName);
				Assert.Equal("K1", m.Key.Value);
				Assert.Equal(2, m.RepeatCount);
				Assert.Equal(2, m.ValueCount);
				// Values are read by repeat index and either column name or column position. The
				// empty second value of repeat 1 comes back as null.
				Assert.Equal("b1", m.GetValue(0, "B"));
				Assert.Equal("a2", m.GetValue(1, 0));
				Assert.Null(m.GetValue(1, "B"));
				// An unknown column name throws UniformException. A repeat index equal to
				// RepeatCount throws ArgumentException.
				Assert.Throws<UniformException>(() => m.GetValue(0, "C"));
				Assert.Throws<ArgumentException>(() => m.GetValue(2, "A"));

				// The key match is case-sensitive: "k1" does not match K1 and falls back to the
				// ANY row, as a null key does. A set that does not exist gives null.
				Assert.Equal("ANY", InitialValuesGenerator.GetMatchedValueSet(session, set, "k1").Key.Value);
				MatchedValueSet any = InitialValuesGenerator.GetMatchedValueSet(session, set, null);
				Assert.Equal(1, any.RepeatCount);
				Assert.Equal("b0", any.GetValue(0, "B"));
				Assert.Null(InitialValuesGenerator.GetMatchedValueSet(session, TestDb.Unique("NOSET"), "K1"));
			}
		}

		[Fact]
		public void ObjectsAreFilledFromTheSetNamedAfterTheirTable()
		{
			// The set of Correspondence is named after its table; its row is the same on every run.
			TestDb.Exec("insert into CNIVALTAB (SETNAME, VALUELIST) values ('CNCORRES', @p0) on conflict (SETNAME) do update set VALUELIST = excluded.VALUELIST",
				Names("SUBJECT", "FILESIZE", "DATERECEIVED", "NOSUCHCOLUMN"));
			string one = TestDb.Unique("K"), two = TestDb.Unique("K");
			// One repeat: a text value, "2048" read into the double FileSize, a date-time text,
			// and "z" for NOSUCHCOLUMN, which causes no error.
			AddKey("CNCORRES", one, Values(new[] { "Notice", "2048", "2026-02-01 10:30:00", "z" }));
			AddKey("CNCORRES", two, Values(new[] { "First", "1", "", "" }, new[] { "Second", "2", "", "" }));
			using (var session = TestDb.Session())
			{
				var c = (Correspondence)CnInitialValuesManager.GetInitialValues(session, typeof(Correspondence), one, "CNCORRES");
				Assert.Equal("Notice", c.Subject);
				Assert.Equal(2048d, c.FileSize);
				Assert.Equal(new DateTime(2026, 2, 1, 10, 30, 0), c.DateReceived.Value);

				var list = (ArrayList)CnInitialValuesManager.GetInitialValues(session, typeof(Correspondence), two, "CNCORRES");
				Assert.Equal(new[] { "First", "Second" }, new[] { ((Correspondence)list[0]).Subject, ((Correspondence)list[1]).Subject });
				Assert.Equal(2d, ((Correspondence)list[1]).FileSize);
				Assert.True(((Correspondence)list[1]).DateReceived.IsNull);

				var mine = new Correspondence { Officer = "JS" };
				object handed = mine;
				// The ref overload fills the handed object in place and keeps fields the set does
				// not name, such as Officer. With an unknown set, the plain call returns null and
				// the ref call leaves the same object.
				CnInitialValuesManager.GetInitialValues(session, typeof(Correspondence), one, "CNCORRES", ref handed);
				Assert.Same(mine, handed);
				Assert.Equal("Notice", mine.Subject);
				Assert.Equal("JS", mine.Officer);

				Assert.Null(CnInitialValuesManager.GetInitialValues(session, typeof(Correspondence), one, TestDb.Unique("NOSET")));
				CnInitialValuesManager.GetInitialValues(session, typeof(Correspondence), one, TestDb.Unique("NOSET"), ref handed);
				Assert.Same(mine, handed);
			}
		}
	}
}
