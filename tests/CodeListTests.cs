// Code lists through CnCodeManager on the database.
using System.Collections;
using System.Linq;
using GALRENO.CentralServices.CN;
using GALRENO.Persistence.QueryObjects;
using GALRENO.UniformAppServices;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>
	/// Tests CnCodeManager against rows inserted straight into CNCODELIST, CNCODE and CNCODELSNM.
	/// Each list has a unique name, so cached lists from other tests never collide. NewList creates
	/// a list, can link a field name to it, and adds codes as value, text, historic flag and
	/// category. Values sorts the loaded values so comparisons do not depend on load order. The
	/// tests cover caching, hidden historic codes, field-name lookup, category filters, validation
	/// that reloads on a miss, and the ward and parish lists.
	/// </summary>
	public class CodeListTests
	{
		/// <summary>A new list with codes (value, text, historic, category) and a field name pointing at it.</summary>
		static string NewList(string field, params string[][] codes)
		{
			string list = TestDb.Unique("L");
			TestDb.Exec("insert into CNCODELIST (LISTNAME, LISTTEXT) values (@p0, 'a list')", list);
			if (field != null)
				TestDb.Exec("insert into CNCODELSNM (FIELDNAME, LISTNAME) values (@p0, @p1)", field, list);
			foreach (string[] c in codes)
				AddCode(list, c);
			return list;
		}

		static void AddCode(string list, string[] c)
		{
			// Each code gets its own unique KEYVAL; c[2] and c[3] may be null to leave HISTORIC
			// and CODECAT empty.
			TestDb.Exec("insert into CNCODE (KEYVAL, LISTNAME, CODEVALUE, CODETEXT, HISTORIC, CODECAT) values (@p0, @p1, @p2, @p3, @p4, @p5)",
				TestDb.Unique("K"), list, c[0], c[1], c[2], c[3]);
		}

		static string[] Values(CnCodeList list)
		{
			return list.CodeValues.Cast<CnCode>().Select(c => c.CodeValue).OrderBy(v => v).ToArray();
		}

		[Fact]
		public void ListIsLoadedOnceThenServedFromTheCache()
		{
			// Historic flag N counts as current, so A is listed.
			string list = NewList(null, new[] { "A", "Apple", "N", null });
			using (var session = TestDb.Session())
			{
				CnCodeList first = CnCodeManager.GetCnCodeListByListName(session, list);
				Assert.Equal(new[] { "A" }, Values(first));
				Assert.Equal("Apple", first.GetCnCodeFromList("A").CodeText);
				// Added after the first load; the cached list comes back unchanged, so B is not
				// seen.
				AddCode(list, new[] { "B", "Banana", null, null });
				Assert.Same(first, CnCodeManager.GetCnCodeListByListName(session, list));
				// Unknown list names give null from both lookups rather than an exception.
				Assert.Null(CnCodeManager.GetCnCodeListByListName(session, TestDb.Unique("NOLIST")));
				Assert.Null(CnCodeManager.GetCnCodeByListName(session, TestDb.Unique("NOLIST"), "A"));
			}
		}

		[Fact]
		public void HistoricCodesAreHiddenUnlessAskedForAndOrderIsKept()
		{
			// Only T and Y mark a code historic here: A and E are hidden by default, while F, an
			// empty string and null leave B, C and D visible.
			string list = NewList(null, new[] { "C", "Cherry", "F", null }, new[] { "A", "Apple", "T", null },
				new[] { "B", "Banana", "", null }, new[] { "D", "Date", null, null }, new[] { "E", "Elder", "Y", null });
			using (var session = TestDb.Session())
			{
				Assert.Equal(new[] { "B", "C", "D" }, Values(CnCodeManager.GetCnCodeListFromDb(session, list)));
				// The ordering and the include-historic flag are passed through; the result keeps
				// the database order, so it is compared without sorting.
				CnCodeList all = CnCodeManager.GetCnCodeListFromDb(session, list, new OrderBys("CODEVALUE DESC"), true);
				Assert.True(all.ShowsHistoricCodeValues);
				Assert.Equal(new[] { "E", "D", "C", "B", "A" }, all.CodeValues.Cast<CnCode>().Select(c => c.CodeValue).ToArray());
			}
		}

		[Fact]
		public void FieldNameResolvesThroughCodeListNames()
		{
			string field = TestDb.Unique("F");
			string list = NewList(field, new[] { "A", "Apple", null, null });
			using (var session = TestDb.Session())
			{
				// The field resolves to the list linked in CNCODELSNM; an unlinked field throws
				// InvalidCnCodeValueException instead of returning null.
				Assert.Equal(list, CnCodeManager.GetCnCodeListNameByFieldName(session, field));
				Assert.Equal(new[] { "A" }, Values(CnCodeManager.GetCnCodeListByFieldName(session, field)));
				Assert.Equal("Apple", CnCodeManager.GetCnCodeByFieldName(session, field, "A").CodeText);
				CnCodeManager.ValidateCnCodeValueByFieldName(session, field, "A");
				Assert.Throws<InvalidCnCodeValueException>(() => CnCodeManager.ValidateCnCodeValueByFieldName(session, field, "Z"));
				Assert.Throws<InvalidCnCodeValueException>(() => CnCodeManager.GetCnCodeListNameByFieldName(session, TestDb.Unique("NOFIELD")));
			}
		}

		[Fact]
		public void CategoryLoadsCodesOfTheCategoryOfAnyAndWithout()
		{
			string list = NewList(null, new[] { "A", "Apple", null, "FRUIT" }, new[] { "B", "Beet", null, "VEG" },
				new[] { "C", "Corn", null, "ANY" }, new[] { "D", "Date", null, null }, new[] { "E", "Elder", "T", "FRUIT" });
			using (var session = TestDb.Session())
			{
				// For FRUIT, A matches, C with category ANY and D with none are included, B of VEG
				// is left out, and historic E stays hidden.
				Assert.Equal(new[] { "A", "C", "D" }, Values(CnCodeManager.GetCnCodeListByCategoryFromDb(session, list, "FRUIT")));
			}
		}

		[Fact]
		public void ValidationByCategoryRefusesAnotherCategoryAndAcceptsCodesWithout()
		{
			string field = TestDb.Unique("F");
			string list = NewList(field, new[] { "A", "Apple", null, "FRUIT" }, new[] { "B", "Beet", null, "VEG" }, new[] { "D", "Date", null, null });
			using (var session = TestDb.Session())
			{
				// A code without a category passes any category check; a code of another category
				// is refused, and the exception names the value.
				CnCodeManager.ValidateCnCodeValueByListName(session, list, "A", "FRUIT");
				CnCodeManager.ValidateCnCodeValueByListName(session, list, "D", "FRUIT");
				CnCodeManager.ValidateCnCodeValueByFieldName(session, field, "D", "VEG");
				var ex = Assert.Throws<InvalidCnCodeValueException>(() => CnCodeManager.ValidateCnCodeValueByListName(session, list, "B", "FRUIT"));
				Assert.Equal("B", ex.CodeValue);
				Assert.Throws<InvalidCnCodeValueException>(() => CnCodeManager.ValidateCnCodeValueByFieldName(session, field, "A", "VEG"));
			}
		}

		[Fact]
		public void ValidationRefreshesOnAMissAndNamesListAndValueWhenInvalid()
		{
			string list = NewList(null, new[] { "A", "Apple", null, null });
			using (var session = TestDb.Session())
			{
				CnCodeManager.ValidateCnCodeValueByListName(session, list, "A");
				AddCode(list, new[] { "B", "Banana", null, null });
				// B was added after the list was cached by validating A; it still passes because a
				// miss reloads the list from the database.
				CnCodeManager.ValidateCnCodeValueByListName(session, list, "B");
				// An empty value passes validation.
				CnCodeManager.ValidateCnCodeValueByListName(session, list, "");
				var ex = Assert.Throws<InvalidCnCodeValueException>(() => CnCodeManager.ValidateCnCodeValueByListName(session, list, "Z"));
				Assert.Equal(list, ex.ListName);
				Assert.Equal("Z", ex.CodeValue);
				// An unknown list throws RecordDoesNotExistException, unlike the null returned by
				// the plain lookups.
				Assert.Throws<RecordDoesNotExistException>(() => CnCodeManager.ValidateCnCodeValueByListName(session, TestDb.Unique("NOLIST"), "A"));
			}
		}

		[Fact]
		public void WardAndParishListsHoldEveryRow()
		{
			string ward = TestDb.Unique("W"), parish = TestDb.Unique("P");
			TestDb.Exec("insert into CNWARD (WARDCODE, WARDNAME) values (@p0, 'North')", ward);
			TestDb.Exec("insert into CNPARISH (PARISHCODE, PARISHNAME) values (@p0, 'Upton')", parish);
			using (var session = TestDb.Session())
			{
				// Whole tables are returned, rows from other tests included, so each check picks
				// its own row by its unique code.
				ArrayList wards = CnCodeManager.GetWardList(session);
				ArrayList parishes = CnCodeManager.GetParishList(session);
				Assert.Equal("North", wards.Cast<CnWard>().Single(w => w.WardCode == ward).WardName);
				Assert.Equal("Upton", parishes.Cast<Parish>().Single(p => p.ParishCode == parish).ParishName);
			}
		}
	}
}
