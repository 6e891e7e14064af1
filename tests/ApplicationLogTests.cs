// Application log rows, property links and a property's application history through ApplicationLogManager.
using System;
using System.Collections;
using System.Linq;
using GALRENO.CentralServices.CN;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class ApplicationLogTests
	{
		/// <summary>A caller's object that writes an application log (IGeneratesApplicationLog is the caller's).</summary>
		class Application : IGeneratesApplicationLog
		{
			public ApplicationLogItem Item;
			public ApplicationPropertyLink Link;
			public ApplicationLogItem GetApplicationLogItem() { return Item; }
			public ApplicationPropertyLink GetApplicationPropertyLink() { return Link; }
		}

		static Application NewApplication(string keyVal, string module, string property, string descr)
		{
			// The reference is always "R/" plus the key, so assertions can derive the expected
			// reference from the key alone.
			var item = new ApplicationLogItem { KeyVal = keyVal, Subsys = module, RefVal = "R/" + keyVal, Status = "OPEN", Description = descr,
				CreatedDate = new DateTime(2026, 3, 2) };
			var link = new ApplicationPropertyLink { KeyVal = keyVal, Subsys = module, PropertyKeyVal = property };
			return new Application { Item = item, Link = link };
		}

		static void Log(Application app, bool isNew)
		{
			// Each write opens and disposes a session of its own; no transaction is begun on it
			// here.
			using (var session = TestDb.Session())
				ApplicationLogManager.GenerateApplicationLog(app, isNew, session);
		}

		static object Descr(string keyVal, string module)
		{
			return TestDb.Scalar("select DESCR from CNAPPLLOG where KEYVAL = @p0 and SUBSYS = @p1", keyVal, module);
		}

		static long Links(string keyVal)
		{
			// PostgreSQL returns count(*) as a bigint, which arrives as a long; hence the cast and
			// the 1L and 0L comparisons.
			return (long)TestDb.Scalar("select count(*) from CNAPPLPROP where KEYVAL = @p0", keyVal);
		}

		[Fact]
		public void NewObjectInsertsLogRowAndPropertyLinkExistingOneUpdatesOrInserts()
		{
			// The test relies on each TestDb.Unique call giving a key no earlier run has written,
			// since it counts rows by key.
			string key = TestDb.Unique("A"), prop = TestDb.Unique("P");
			Application app = NewApplication(key, "PL", prop, "first");
			// With isNew true both the CNAPPLLOG row and the CNAPPLPROP link are written.
			Log(app, true);
			Assert.Equal("first", Descr(key, "PL"));
			Assert.Equal(prop, TestDb.Scalar("select PRKEYVAL from CNAPPLPROP where KEYVAL = @p0", key));
			Assert.Equal("R/" + key, TestDb.Scalar("select REFVAL from CNAPPLLOG where KEYVAL = @p0", key));

			app.Item.Description = "second";
			// With isNew false and the same key and module, the existing row is updated: DESCR
			// changes and the count stays 1.
			Log(app, false);
			Assert.Equal("second", Descr(key, "PL"));
			Assert.Equal(1L, (long)TestDb.Scalar("select count(*) from CNAPPLLOG where KEYVAL = @p0", key));

			// An existing object without a row for its module gets one; the link is written for new objects only.
			app.Item.Subsys = "BC";
			app.Link.PropertyKeyVal = TestDb.Unique("P");
			Log(app, false);
			Assert.Equal("second", Descr(key, "BC"));
			// Still 1: the changed property key was not written, because isNew was false.
			Assert.Equal(1L, Links(key));
		}

		[Fact]
		public void LinkWithoutBothKeysIsSkipped()
		{
			string key = TestDb.Unique("A");
			// A null property key leaves the link out while the log row is still written.
			Application app = NewApplication(key, "PL", null, "no property");
			Log(app, true);
			Assert.Equal("no property", Descr(key, "PL"));
			Assert.Equal(0L, Links(key));
		}

		[Fact]
		public void PropertyHistoryIsOrderedByModuleAndFilteredByModules()
		{
			string prop = TestDb.Unique("P"), other = TestDb.Unique("P");
			string[] keys = { TestDb.Unique("A"), TestDb.Unique("A"), TestDb.Unique("A"), TestDb.Unique("A") };
			Log(NewApplication(keys[0], "PL", prop, "plan"), true);
			Log(NewApplication(keys[1], "BC", prop, "building"), true);
			Log(NewApplication(keys[2], "EH", prop, "health"), true);
			// The fourth application is on another property, so it must not show up in the history
			// of prop.
			Log(NewApplication(keys[3], "PL", other, "elsewhere"), true);
			using (var session = TestDb.Session())
			{
				ArrayList all = ApplicationLogManager.GetApplicationLogRecsByKeyVal(prop, new ArrayList(), session);
				// An empty module list returns every module, sorted by module code (BC, EH, PL)
				// rather than in the order logged (PL, BC, EH).
				Assert.Equal(new[] { "BC", "EH", "PL" }, all.Cast<ApplicationLogItem>().Select(i => i.Subsys).ToArray());
				ApplicationLogItem plan = all.Cast<ApplicationLogItem>().Last();
				// ClosedDate was never set, so it comes back null.
				Assert.Equal(new object[] { keys[0], "R/" + keys[0], "plan", "OPEN", new DateTime(2026, 3, 2), true },
					new object[] { plan.KeyVal, plan.RefVal, plan.Description, plan.Status, plan.CreatedDate.Value, plan.ClosedDate.IsNull });

				ArrayList one = ApplicationLogManager.GetApplicationLogRecsByKeyVal(prop, new ArrayList { "EH" }, session);
				Assert.Equal(keys[2], ((ApplicationLogItem)one.Cast<object>().Single()).KeyVal);
				ArrayList two = ApplicationLogManager.GetApplicationLogRecsByKeyVal(prop, new ArrayList { "PL", "EH" }, session);
				// The filter list's own order (PL, EH) does not set the result order; the module
				// sort does.
				Assert.Equal(new[] { "EH", "PL" }, two.Cast<ApplicationLogItem>().Select(i => i.Subsys).ToArray());

				// No matching row gives null, not an empty list, whether the module or the
				// property matches nothing.
				Assert.Null(ApplicationLogManager.GetApplicationLogRecsByKeyVal(prop, new ArrayList { "XX" }, session));
				Assert.Null(ApplicationLogManager.GetApplicationLogRecsByKeyVal(TestDb.Unique("P"), new ArrayList(), session));
			}
		}

		[Fact]
		public void ExtendedHistoryReturnsApplicationsOfThePropertyKeys()
		{
			string prop1 = TestDb.Unique("P"), prop2 = TestDb.Unique("P"), prop3 = TestDb.Unique("P");
			string[] keys = { TestDb.Unique("A"), TestDb.Unique("A"), TestDb.Unique("A") };
			Log(NewApplication(keys[0], "PL", prop1, "one"), true);
			Log(NewApplication(keys[1], "BC", prop2, "two"), true);
			Log(NewApplication(keys[2], "EH", prop3, "three"), true);
			using (var session = TestDb.Session())
			{
				CNApplicationLogItem[] items = new ApplicationLogManager().GetExtendedPropertyHistoryByPropertyKeys(new[] { prop1, prop2 }, session);
				// Both sides are sorted because the order of the items is not asserted; prop3's
				// application must be absent.
				Assert.Equal(new[] { keys[0] + "/PL/R/" + keys[0] + "/one", keys[1] + "/BC/R/" + keys[1] + "/two" }.OrderBy(s => s),
					items.Select(i => i.TechnicalKey + "/" + i.ModuleCode + "/" + i.Reference + "/" + i.Description).OrderBy(s => s).ToArray());
				// Unlike GetApplicationLogRecsByKeyVal, no match here gives an empty array rather
				// than null.
				Assert.Empty(new ApplicationLogManager().GetExtendedPropertyHistoryByPropertyKeys(new[] { TestDb.Unique("P") }, session));
			}
		}
	}
}
