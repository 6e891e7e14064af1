// Code paragraphs through CnCodeParagraphManager and CnCodeParagraph on the database.
using System;
using GALRENO.CentralServices.CN;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>
	/// Tests CnCodeParagraphManager and CnCodeParagraph against CNCODEPARA, its overflow table
	/// OCNCODEPARA and the CNCOUNTER counters. Paragraphs are cached per list and code, and
	/// GetCnCodeParagraphsFromDb reloads a whole list into that cache. GetCompleteParagraph joins a
	/// paragraph with its overflow segments once and then keeps the result. Generating a paragraph
	/// code raises the named counter and builds the code from the new value.
	/// </summary>
	public class CodeParagraphTests
	{
		static string AddParagraph(string list, string code, string para)
		{
			string key = TestDb.Unique("K");
			TestDb.Exec("insert into CNCODEPARA (KEYVAL, LISTNAME, CODEVALUE, PARA) values (@p0, @p1, @p2, @p3)", key, list, code, para);
			return key;
		}

		static void SetCounter(string name, int value)
		{
			// Counters are inserted, not updated, so each counter name can be set only once per
			// test.
			TestDb.Exec("insert into CNCOUNTER (CNTRNAME, CNTRVALUE) values (@p0, @p1)", name, value);
		}

		static object Stored(string column, string list, string code)
		{
			// Gives null when no paragraph exists for the list and code.
			return TestDb.Scalar("select " + column + " from CNCODEPARA where LISTNAME = @p0 and CODEVALUE = @p1", list, code);
		}

		[Fact]
		public void ParagraphIsCachedByListAndCodeAndAMissIsNot()
		{
			string list = TestDb.Unique("PL");
			AddParagraph(list, "A", "Alpha");
			using (var session = TestDb.Session())
			{
				CnCodeParagraph a = CnCodeParagraphManager.GetCnCodeParagraph(session, list, "A");
				Assert.Equal("Alpha", a.ParagraphText);
				// The change is made in the database only; the cached paragraph keeps Alpha.
				TestDb.Exec("update CNCODEPARA set PARA = 'Changed' where LISTNAME = @p0", list);
				Assert.Same(a, CnCodeParagraphManager.GetCnCodeParagraph(session, list, "A"));
				// A miss is not cached: once B is inserted, the next lookup finds it.
				Assert.Null(CnCodeParagraphManager.GetCnCodeParagraph(session, list, "B"));
				AddParagraph(list, "B", "Beta");
				Assert.Equal("Beta", CnCodeParagraphManager.GetCnCodeParagraph(session, list, "B").ParagraphText);
				Assert.Same(a, CnCodeParagraphManager.GetCnCodeParagraph(session, list, "A"));

				// Loading the whole list refreshes the cache, so the next lookup of A returns the
				// changed text as one of the loaded objects.
				CnCodeParagraph[] all = CnCodeParagraphManager.GetCnCodeParagraphsFromDb(session, list);
				Assert.Equal(2, all.Length);
				CnCodeParagraph reloaded = CnCodeParagraphManager.GetCnCodeParagraph(session, list, "A");
				Assert.Equal("Changed", reloaded.ParagraphText);
				Assert.Contains(reloaded, all);
				// An unknown list gives null rather than an empty array.
				Assert.Null(CnCodeParagraphManager.GetCnCodeParagraphsFromDb(session, TestDb.Unique("NOLIST")));
			}
		}

		[Fact]
		public void CompleteParagraphAppendsOverflowSegmentsInOrderOnce()
		{
			string list = TestDb.Unique("PL");
			string key = AddParagraph(list, "A", "Head1");
			// Segments are inserted out of order; SEGM sets the join order.
			TestDb.Exec("insert into OCNCODEPARA (KEYVAL, DATA, SEGM) values (@p0, 'Tail', 2), (@p0, 'Mid2', 1)", key);
			using (var session = TestDb.Session())
			{
				CnCodeParagraph a = CnCodeParagraphManager.GetCnCodeParagraphFromDb(session, list, "A");
				Assert.False(a.CompleteSourceRetrieved);
				// The asserted text joins PARA and the segments in SEGM order, without the last
				// character of Head1 and Mid2 and with Tail whole.
				Assert.Equal("HeadMidTail", a.GetCompleteParagraph(session));
				Assert.True(a.CompleteSourceRetrieved);
				// A segment added after the first join is not read; the joined text is kept.
				TestDb.Exec("insert into OCNCODEPARA (KEYVAL, DATA, SEGM) values (@p0, 'More', 3)", key);
				Assert.Equal("HeadMidTail", a.GetCompleteParagraph(session));
				Assert.Equal("HeadMidTail", a.CompleteSource);
				// A paragraph that was not loaded from the database throws a plain Exception.
				Assert.Throws<Exception>(() => new CnCodeParagraph().GetCompleteParagraph(session));
			}
		}

		[Fact]
		public void UniqueParagraphTakesItsCodeFromTheListCounterAndIsStored()
		{
			string list = TestDb.Unique("PL");
			// The counter starts at 41, so the next value is 42, giving code U00042: a U followed
			// by the number padded to five digits.
			SetCounter(list, 41);
			using (var session = TestDb.Session())
			{
				CnCodeParagraph p = CnCodeParagraphManager.InsertUniqueCodeParagraph(session, TestDb.User(), list, "New text");
				Assert.Equal("U00042", p.CodeValue);
				// The five characters from index 6 of the generated key must be the site id
				// followed by 005.
				Assert.Equal(TestDb.Scalar("select SITEID from SCSITEINFO") + "005", p.KeyVal.Substring(6, 5));
				Assert.Equal(p.KeyVal, Stored("KEYVAL", list, "U00042"));
				Assert.Equal("New text", Stored("PARA", list, "U00042"));
				Assert.NotNull(Stored("CREATEDATE", list, "U00042"));
				Assert.NotNull(Stored("UPDATEDATE", list, "U00042"));
				Assert.Equal(42m, TestDb.Scalar("select CNTRVALUE from CNCOUNTER where CNTRNAME = @p0", list));

				// A null or empty argument is reported by its parameter name.
				Assert.Equal("paragraphListName", Assert.Throws<ArgumentNullException>(() => CnCodeParagraphManager.InsertUniqueCodeParagraph(session, TestDb.User(), "", "x")).ParamName);
				Assert.Equal("session", Assert.Throws<ArgumentNullException>(() => CnCodeParagraphManager.InsertUniqueCodeParagraph(null, TestDb.User(), list, "x")).ParamName);
				Assert.Equal("user", Assert.Throws<ArgumentNullException>(() => CnCodeParagraphManager.InsertUniqueCodeParagraph(session, null, list, "x")).ParamName);
			}
		}

		[Fact]
		public void CreateParagraphCodeOverloadsNumberFromTheCounterOrTheCount()
		{
			string list = TestDb.Unique("PL"), counter = TestDb.Unique("C"), counter2 = TestDb.Unique("C");
			SetCounter(counter, 41);
			SetCounter(counter2, 10);
			using (var session = TestDb.Session())
			{
				// With only a counter, the code comes from it and the counter rises to 42; with
				// the explicit number 7, the counter is left alone.
				Assert.Equal("U00042", CnCodeParagraphManager.CreateParagraphCode(session, TestDb.User(), list, "One", counter));
				Assert.Equal(42m, TestDb.Scalar("select CNTRVALUE from CNCOUNTER where CNTRNAME = @p0", counter));
				Assert.Equal("U00007", CnCodeParagraphManager.CreateParagraphCode(session, TestDb.User(), list, "Seven", counter, 7));
				Assert.Equal(42m, TestDb.Scalar("select CNTRVALUE from CNCOUNTER where CNTRNAME = @p0", counter));
				// With count 5, CreateParagraphCodes returns U00011, the first new value, and
				// moves the counter from 10 to 15.
				Assert.Equal("U00011", CnCodeParagraphManager.CreateParagraphCodes(session, TestDb.User(), list, "Eleven", counter2, 5));
				Assert.Equal(15m, TestDb.Scalar("select CNTRVALUE from CNCOUNTER where CNTRNAME = @p0", counter2));

				Assert.Equal("One", CnCodeParagraphManager.GetCnCodeParagraph(session, list, "U00042").ParagraphText);
				Assert.Equal("Seven", CnCodeParagraphManager.GetCnCodeParagraph(session, list, "U00007").ParagraphText);
				Assert.Equal("Eleven", CnCodeParagraphManager.GetCnCodeParagraph(session, list, "U00011").ParagraphText);
			}
		}
	}
}
