// Correspondence through CorrespondenceManager on the database.
using System;
using System.Linq;
using GALRENO.CentralServices.CN;
using GALRENO.CentralServices.SC;
using GALRENO.CentralServices.SC.Authentication;
using GALRENO.Persistence;
using GALRENO.UniformAppServices;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>
	/// Tests CorrespondenceManager creating, updating and reading CNCORRES records. A manager built
	/// with credentials generates a 13-character key for a record that has none. One built without
	/// credentials can only store records that already carry a key. The length checks on module
	/// code, case key and record key throw before any database call, which the manager with no
	/// session depends on.
	/// </summary>
	public class CorrespondenceTests
	{
		static Correspondence Letter(string caseKey, string subject)
		{
			return new Correspondence { ModuleCode = "PL", ModuleKeyValue = caseKey, Subject = subject, DateReceived = new DateTime(2026, 3, 4) };
		}

		static string Stored(string column, string key)
		{
			return (string)TestDb.Scalar("select " + column + " from CNCORRES where KEYVAL = @p0", key);
		}

		[Fact]
		public void CreatedRecordGetsAGeneratedKeyAndIsListedForItsCase()
		{
			string caseKey = TestDb.Unique("C");
			using (var session = TestDb.Session())
			{
				var manager = new CorrespondenceManager(session, new AuthenticationCredentials(TestDb.User(), TestDb.Alias));
				Correspondence letter = Letter(caseKey, "Site visit");
				// Each backslash in the path is stored doubled, as the DOCUMENTFILE check below
				// shows.
				letter.DocumentFile = @"C:\letters\c13-1.doc";
				manager.CreateCorrespondenceRecord(letter);
				Assert.Equal(13, letter.KeyValue.Length);
				Assert.Equal("Site visit", Stored("SUBJECT", letter.KeyValue));
				Assert.Equal(@"C:\\letters\\c13-1.doc", Stored("DOCUMENTFILE", letter.KeyValue));

				// Exactly one record is expected for the new unique case key.
				Correspondence found = manager.GetCaseCorrespondence(caseKey).Single();
				Assert.Equal(letter.KeyValue, found.KeyValue);
				Assert.Equal(new DateTime(2026, 3, 4), found.DateReceived.Value);
				Assert.Empty(manager.GetCaseCorrespondence(TestDb.Unique("NONE")));
				// An empty case key throws instead of returning an empty array.
				Assert.Throws<ArgumentNullException>(() => manager.GetCaseCorrespondence(""));
			}
		}

		[Fact]
		public void CreationNeedsCredentialsOnlyForANewKeyAndRefusesLongValuesBeforeTheDatabase()
		{
			string key = TestDb.Unique("K");
			using (var session = TestDb.Session())
			{
				Correspondence keyed = Letter(TestDb.Unique("C"), "Keyed");
				keyed.KeyValue = key;
				// No credentials are given here; the record is accepted because its key is already
				// set.
				new CorrespondenceManager(session).CreateCorrespondenceRecord(keyed);
				Assert.Equal("Keyed", Stored("SUBJECT", key));
			}
			// No session: a database call would fail with another exception.
			var noDatabase = new CorrespondenceManager((PersistenceSession)null);
			// Without a key, the manager needs credentials to generate one, and here it throws
			// UniformException.
			Assert.Throws<UniformException>(() => noDatabase.CreateCorrespondenceRecord(Letter("C1", "No key")));
			// A three-character module code, a 14-character case key and a 14-character record key
			// are each refused.
			Correspondence longModule = Letter("C1", "x"), longCase = Letter(new string('C', 14), "x"), longKey = Letter("C1", "x");
			longModule.ModuleCode = "PLX";
			longKey.KeyValue = new string('K', 14);
			foreach (Correspondence refused in new[] { longModule, longCase, longKey })
				Assert.Throws<ArgumentOutOfRangeException>(() => noDatabase.CreateCorrespondenceRecord(refused));
		}

		[Fact]
		public void UpdateChangesAnExistingRecordAndRefusesAMissingOne()
		{
			using (var session = TestDb.Session())
			{
				var manager = new CorrespondenceManager(session, new AuthenticationCredentials(TestDb.User(), TestDb.Alias));
				Correspondence letter = Letter(TestDb.Unique("C"), "Draft");
				manager.CreateCorrespondenceRecord(letter);
				letter.Subject = "Final";
				letter.DocumentFile = @"D:\x.doc";
				manager.UpdateCorrespondenceRecord(letter);
				Assert.Equal("Final", Stored("SUBJECT", letter.KeyValue));
				Assert.Equal(@"D:\\x.doc", Stored("DOCUMENTFILE", letter.KeyValue));

				Correspondence missing = Letter(TestDb.Unique("C"), "Missing");
				missing.KeyValue = TestDb.Unique("K");
				// Updating a key that has no row throws and inserts nothing.
				Assert.Throws<UniformException>(() => manager.UpdateCorrespondenceRecord(missing));
				Assert.Null(Stored("SUBJECT", missing.KeyValue));
			}
		}

		[Fact]
		public void BatchCreatesEachRecordWithItsOwnKey()
		{
			string caseKey = TestDb.Unique("C");
			using (var session = TestDb.Session())
			{
				var manager = new CorrespondenceManager(session, new AuthenticationCredentials(TestDb.User(), TestDb.Alias));
				// Every record in the batch gets its own generated key, as the distinct count
				// below checks.
				manager.CreateCorrespondenceRecords(new[] { Letter(caseKey, "First"), Letter(caseKey, "Second") });
				Correspondence[] stored = manager.GetCaseCorrespondence(caseKey);
				Assert.Equal(new[] { "First", "Second" }, stored.Select(c => c.Subject).OrderBy(s => s).ToArray());
				Assert.Equal(2, stored.Select(c => c.KeyValue).Distinct().Count());
			}
		}
	}
}
