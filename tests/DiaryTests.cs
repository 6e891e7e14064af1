// Diary items through DiaryManager on the database, over a caller's IGeneratesDiaryItems.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Threading;
using GALRENO.CentralServices.CN;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class DiaryTests
	{
		/// <summary>The caller's diarised object: builds the given items and offers the given MDKEYVAL2 values.</summary>
		class Diarised : IGeneratesDiaryItems
		{
			public string CaseNo { get; set; }
			public CNDiaryItem[] Items;
			/// <summary>
			/// GetAssignableDiaryPKeys returns this table unchanged. The tests put MDKEYVAL2 values
			/// in as its values.
			/// </summary>
			public Hashtable Keys = new Hashtable();
			public CNDiaryItem[] BuildNewDiaryRecords() { return Items; }
			public Hashtable GetAssignableDiaryPKeys() { return Keys; }
		}

		static CNDiaryItem Item(string caseNo, string diaryKey, string comments, string createdBy = "SYSTEM")
		{
			return new CNDiaryItem { CaseNo = caseNo, DiaryKey = diaryKey, Comments = comments, CreatedBy = createdBy, CasSys = "PL" };
		}

		/// <summary>Inserts the item through the library with a key of its own; returns the key.</summary>
		static string Stored(CNDiaryItem item)
		{
			// A fresh KEYVAL for each item lets the asserts find each row by its key later.
			item.KeyVal = TestDb.Unique("D");
			using (var session = TestDb.Session())
				DiaryManager.CreateNewDiaryItem(session, item);
			return item.KeyVal;
		}

		/// <summary>The comments of the rows whose column holds the value, in order.</summary>
		static string[] Comments(string column, string value)
		{
			// The column name is pasted into the SQL, so only fixed column names are passed in.
			// string_agg gives null when no row matches, which the next line turns into an empty
			// array. Ordering by COMMENTS makes the result independent of insert order.
			string all = (string)TestDb.Scalar("select string_agg(COMMENTS, '|' order by COMMENTS) from CNDIARYREC where " + column + " = @p0", value);
			return all == null ? new string[0] : all.Split('|');
		}

		[Fact]
		public void ItemsForANewObjectGetKeysAndAreInserted()
		{
			string caseNo = TestDb.Unique("C");
			// Both items start with no KeyVal. The call must give each a key and store it in the
			// item, because the loop below looks each row up by item.KeyVal.
			var diarised = new Diarised { CaseNo = caseNo, Items = new[] { Item(caseNo, TestDb.Unique("M"), "a"), Item(caseNo, TestDb.Unique("M"), "b") } };
			using (var session = TestDb.Session())
				DiaryManager.GenerateDiaryItemsForNewDomainObject(diarised, session, TestDb.User());
			// The object's case number ends up in MDKEYVAL of every row inserted for it.
			Assert.Equal(new[] { "a", "b" }, Comments("MDKEYVAL", caseNo));
			foreach (CNDiaryItem item in diarised.Items)
				Assert.Equal(item.Comments, (string)TestDb.Scalar("select COMMENTS from CNDIARYREC where KEYVAL = @p0", item.KeyVal));
		}

		[Fact]
		public void ConsolidationUpdatesInsertsAndDeletesOnlySystemRows()
		{
			string caseNo = TestDb.Unique("C");
			string kept = TestDb.Unique("M"), gone = TestDb.Unique("M"), users = TestDb.Unique("M"), added = TestDb.Unique("M");
			// Three stored rows: kept by SYSTEM, gone by "system", and users by another creator.
			// The added MDKEYVAL2 has no row yet.
			string keptKey = Stored(Item(caseNo, kept, "old")), goneKey = Stored(Item(caseNo, gone, "gone", "system"));
			Stored(Item(caseNo, users, "user's", "JOE"));
			var diarised = new Diarised { CaseNo = caseNo, Items = new[] { Item(caseNo, kept, "new"), Item(caseNo, added, "added") } };
			// All four MDKEYVAL2 values are offered as the object's keys, so the only difference
			// between the rows is their creator and whether an item is built for them.
			foreach (string key in new[] { kept, gone, users, added })
				diarised.Keys[key + "-officer"] = key;
			using (var session = TestDb.Session())
				DiaryManager.ConsolidateDiaryItemsWithDataBase(diarised, session, TestDb.User());
			// Together these asserts show four outcomes. The SYSTEM row for kept is updated in
			// place under its old KEYVAL, and the item for added is inserted. The row for gone is
			// deleted because no item is built for it any more. The user's row is left alone.
			Assert.Equal(new[] { "new" }, Comments("KEYVAL", keptKey));
			Assert.Equal(new[] { "added" }, Comments("MDKEYVAL2", added));
			Assert.Empty(Comments("KEYVAL", goneKey));
			Assert.Equal(new[] { "user's" }, Comments("MDKEYVAL2", users));

			// Only a user's row among the keys: everything built is inserted.
			var again = new Diarised { CaseNo = caseNo, Items = new[] { Item(caseNo, users, "system's") } };
			again.Keys["JOE"] = users;
			using (var session = TestDb.Session())
				DiaryManager.ConsolidateDiaryItemsWithDataBase(again, session, TestDb.User());
			// The user's row is not overwritten, and the built item lands beside it as a second
			// row under the same MDKEYVAL2.
			Assert.Equal(new[] { "system's", "user's" }, Comments("MDKEYVAL2", users));

			// Nothing built now: the SYSTEM rows among the keys are deleted.
			again.Items = null;
			using (var session = TestDb.Session())
				DiaryManager.ConsolidateDiaryItemsWithDataBase(again, session, TestDb.User());
			// A null item array counts as nothing built. The row inserted by the previous call
			// carries the default SYSTEM creator, so it is the one deleted, while the user's row
			// stays.
			Assert.Equal(new[] { "user's" }, Comments("MDKEYVAL2", users));
		}

		[Fact]
		public void OfficersItemsOfAModuleBetweenTwoDatesIncludeBothEnds()
		{
			string officer = TestDb.Unique("O");
			// Each tuple is module, month and day, and the comment text is built from them, e.g.
			// "PL3/10". The row of module BC falls inside the range, so only the module filter can
			// exclude it.
			foreach (var row in new[] { Tuple.Create("PL", 2, 28), Tuple.Create("PL", 3, 1), Tuple.Create("PL", 3, 10), Tuple.Create("PL", 3, 11), Tuple.Create("BC", 3, 5) })
			{
				CNDiaryItem item = Item(TestDb.Unique("C"), TestDb.Unique("M"), row.Item1 + row.Item2 + "/" + row.Item3);
				item.CasSys = row.Item1;
				item.OfficerCode = officer;
				item.DiaryItemDate = new DateTime(2026, row.Item2, row.Item3);
				Stored(item);
			}
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// The lookup runs under a fixed culture, restored in finally, so the outcome does not
			// depend on the machine's settings.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			try
			{
				using (var session = TestDb.Session())
				{
					// The end bound carries a time of day. Rows dated on the start day and on the
					// end day are both returned, while the day before, the day after and the other
					// module's row are not.
					CNDiaryItem[] items = DiaryManager.getOfficerDairyItems(officer, session, "PL", new DateTime(2026, 3, 1), new DateTime(2026, 3, 10, 17, 30, 0));
					Assert.Equal(new[] { "PL3/1", "PL3/10" }, items.Select(i => i.Comments).OrderBy(c => c).ToArray());
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ItemsAreSelectedByModuleKeysAndDeletedOneByOne()
		{
			string case1 = TestDb.Unique("C"), case2 = TestDb.Unique("C"), key1 = TestDb.Unique("M"), key3 = TestDb.Unique("M");
			Stored(Item(case1, key1, "a"));
			CNDiaryItem b = Item(case1, TestDb.Unique("M"), "b");
			Stored(b);
			Stored(Item(case2, key3, "c"));
			using (var session = TestDb.Session())
			{
				// The first lookup matches case numbers in MDKEYVAL and returns both items of
				// case1. The second matches MDKEYVAL2 and picks one item from each case.
				Assert.Equal(new[] { "a", "b" }, DiaryManager.getDairyItemsByMDkeyval(session, new[] { case1 }).Select(i => i.Comments).OrderBy(c => c).ToArray());
				Assert.Equal(new[] { "a", "c" }, DiaryManager.getDairyItemsByMDkeyval2(session, new[] { key1, key3 }).Select(i => i.Comments).OrderBy(c => c).ToArray());
				// Deletion goes by the item's row: b still carries the KeyVal that Stored gave it,
				// and the other item of case1 survives.
				DiaryManager.DeleteDiaryItem(session, b);
			}
			Assert.Equal(new[] { "a" }, Comments("MDKEYVAL", case1));
		}
	}
}
