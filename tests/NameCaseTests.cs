// Name case through CnNameCaseManager on the database.
using System;
using GALRENO.CentralServices.CN;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class NameCaseTests
	{
		[Fact]
		public void LinesAreTitleCasedAndPostcodeLinesUpperCased()
		{
			using (var session = TestDb.Session())
			{
				// Lines may be split by "\n", "\r" or "\r\n" and are rejoined with "\r\n". Words
				// are title-cased, and a line holding a postcode is upper-cased whole.
				Assert.Equal("12 High Street\r\nLONDON SW1 2AB", CnNameCaseManager.ToTitleCase("12 high street\nlondon sw1 2ab", session));
				// The instance form gives the same result, and the input's casing makes no
				// difference.
				Assert.Equal("Flat 3\r\nRose Cottage\r\nLEEDS LS12 4QT", new CnNameCaseManager(session).ToTitleCase("FLAT 3\nrOSE cottage\rleeds ls12 4qt"));
				Assert.Equal("1 Bank Lane\r\nBingley", CnNameCaseManager.ToTitleCase("1 bank lane\r\nbingley", session));
				Assert.Null(CnNameCaseManager.ToTitleCase(null, session));
			}
		}

		[Fact]
		public void ListIsLoadedOnceAndReloadedOnRequest()
		{
			string word = TestDb.Unique("Mc");
			using (var session = TestDb.Session())
			{
				// Loading from the database caches the list for the session: GetCnNameCaseList
				// returns that same instance, and rows added later stay unseen until the next
				// load.
				CnNameCaseList list = CnNameCaseManager.GetCnNameCaseListFromDb(session);
				Assert.Same(list, CnNameCaseManager.GetCnNameCaseList(session));
				TestDb.Exec("insert into CNNAMECASE (KEYVAL, UPPERCASEWORD, ACTUALWORD) values (@p0, @p1, @p2)", TestDb.Unique("K"), word.ToUpper(), word);
				Assert.Null(CnNameCaseManager.GetCnNameCaseList(session).GetCnNameCaseFromListByUpperCaseWord(word));

				CnNameCaseList reloaded = CnNameCaseManager.GetCnNameCaseListFromDb(session);
				Assert.Same(reloaded, CnNameCaseManager.GetCnNameCaseList(session));
				// Lookup by upper-case word accepts the word in any case. An unknown word gives an
				// empty actual word, and a null word throws.
				Assert.Equal(word, reloaded.GetCnNameCaseFromListByUpperCaseWord(word.ToLower()).ActualWord);
				Assert.Equal(word, reloaded.GetActualWordForUpperCaseWord(word.ToUpper()));
				// A listed word is written in its stored form rather than title-cased.
				Assert.Equal("14 " + word + " Road", CnNameCaseManager.ToTitleCase("14 " + word.ToLower() + " road", session));
				Assert.Throws<ArgumentNullException>(() => reloaded.GetCnNameCaseFromListByUpperCaseWord(null));
				Assert.Equal("", reloaded.GetActualWordForUpperCaseWord(TestDb.Unique("NOWORD")));
				// The list accepts only name-case entries and refuses anything else with
				// ArgumentException.
				Assert.Throws<ArgumentException>(() => reloaded.Add((object)"not a name case"));
			}
		}
	}
}
