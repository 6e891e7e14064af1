// Technical keys and primary keys of each kind through TechnicalKeyGenerator and PrimaryKeyGenerator, for a
// calling module's domain classes (mapped in TestMapping.xml, tables made by Tables()).
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GALRENO.CentralServices.SC;
using GALRENO.UniformAppServices;
using NullableTypes;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	/// <summary>
	/// Fields match TKCASE's columns, and the mapping decides how each is filled. The test below
	/// shows KeyVal getting a technical key, RefVal a reference value, SeqNo the sequence and
	/// ChildCount a count kept by child rows.
	/// </summary>
	public class PkCase
	{
		public string KeyVal;
		public string RefVal;
		public NullableDecimal SeqNo;
		public string CaseType;
		public NullableDecimal ChildCount;
	}

	/// <summary>
	/// LineNo is numbered per CaseKey from the parent TKCASE row's CHILDCNT, which is written back.
	/// </summary>
	public class PkLine
	{
		public string CaseKey;
		public decimal LineNo;
	}

	/// <summary>
	/// NoteNo is also numbered per CaseKey, but apart from CHILDCNT: the parent's count stays 2
	/// after two lines and two notes.
	/// </summary>
	public class PkNote
	{
		public string CaseKey;
		public decimal NoteNo;
	}

	public class KeyTests
	{
		internal static void Tables()
		{
			// The "if not exists" clauses let several tests call Tables on the same database.
			TestDb.Exec("create table if not exists TKCASE (KEYVAL varchar(13), REFVAL varchar(20), SEQNO numeric, CASETYPE varchar(10), CHILDCNT numeric);"
				+ "create table if not exists TKLINE (CASEKEY varchar(13), LINENO numeric);"
				+ "create table if not exists TKNOTE (CASEKEY varchar(13), NOTENO numeric);"
				+ "create sequence if not exists TKCASE_SEQ");
		}

		/// <summary>
		/// Digits 0-9 then upper-case A-Z. For example, "11" gives 1×36+1 = 37.
		/// </summary>
		static long Base36(string digits)
		{
			return digits.Aggregate(0L, (v, c) => v * 36 + (char.IsDigit(c) ? c - '0' : c - 'A' + 10));
		}

		[Fact]
		public void TechnicalKeyIsSecondsSiteUserAndASuffixThatDiffersWithinASecond()
		{
			long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			string a = TechnicalKeyGenerator.GenerateTechnicalKeyValue(37, "S9"), b = TechnicalKeyGenerator.GenerateTechnicalKeyValue(37, "S9");
			long after = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			foreach (string key in new[] { a, b })
			{
				// Layout: 13 characters, six base-36 digits of Unix seconds, five characters of
				// site and user, and a two-character suffix. "S9011" is site S9 followed by 37
				// written as three base-36 digits.
				Assert.Equal(13, key.Length);
				Assert.InRange(Base36(key.Substring(0, 6)), before, after);
				Assert.Equal("S9011", key.Substring(6, 5));
			}
			// The suffixes can only be compared within the same second, where the second key's
			// suffix is exactly one higher.
			if (a.Substring(0, 6) == b.Substring(0, 6))
				Assert.Equal(Base36(a.Substring(11)) + 1, Base36(b.Substring(11)));
			// Another user in between, and many keys made at once, repeat no key.
			string c = TechnicalKeyGenerator.GenerateTechnicalKeyValue(38, "S9"), d = TechnicalKeyGenerator.GenerateTechnicalKeyValue(37, "S9");
			Assert.Equal(4, new[] { a, b, c, d }.Distinct().Count());
			string[] keys = new string[400];
			// 400 keys made on parallel threads must all differ.
			Parallel.For(0, keys.Length, n => keys[n] = TechnicalKeyGenerator.GenerateTechnicalKeyValue(37, "S9"));
			Assert.Equal(keys.Length, keys.Distinct().Count());

			UniformUser user = TestDb.User();
			using (var session = TestDb.Session())
			{
				// The user-and-session overload takes the site from SCSITEINFO, and this test
				// user's part comes out as "005". A null user throws UniformException.
				Assert.Equal(TestDb.Scalar("select SITEID from SCSITEINFO") + "005", TechnicalKeyGenerator.GenerateTechnicalKeyValue(user, session).Substring(6, 5));
				Assert.Throws<UniformException>(() => TechnicalKeyGenerator.GenerateTechnicalKeyValue(null, session));
			}
		}

		[Fact]
		public void EachKeyKindIsFilledInTheSessionsTransaction()
		{
			Tables();
			string caseType = ReferenceValueTests.NewCaseType("PK^5C", TestDb.Unique("C"), 41), other = TestDb.Unique("K");
			// The other parent already has CHILDCNT 4 and a note numbered 7, so numbering must
			// stay per parent.
			TestDb.Exec("insert into TKCASE (KEYVAL, CHILDCNT) values (@p0, 4)", other);
			TestDb.Exec("insert into TKNOTE (CASEKEY, NOTENO) values (@p0, 7)", other);
			UniformUser user = TestDb.User();
			var c = new PkCase { CaseType = caseType };
			PkLine[] lines;
			PkNote[] notes;
			using (var session = TestDb.Session())
			{
				// Keys are filled and rows inserted inside one transaction, committed only after
				// all of them.
				session.BeginTransaction();
				PrimaryKeyGenerator.PopulatePrimaryKeyValues(c, session, user);
				session.InsertObject(c);
				lines = new[] { new PkLine { CaseKey = c.KeyVal }, new PkLine { CaseKey = c.KeyVal }, new PkLine { CaseKey = other } };
				notes = new[] { new PkNote { CaseKey = c.KeyVal }, new PkNote { CaseKey = c.KeyVal } };
				foreach (object o in lines.Cast<object>().Concat(notes))
				{
					PrimaryKeyGenerator.PopulatePrimaryKeyValues(o, session, user);
					session.InsertObject(o);
				}
				session.CommitTransaction();
			}
			Assert.Equal(13, c.KeyVal.Length);
			Assert.Equal("PK00042", TestDb.Scalar("select REFVAL from TKCASE where KEYVAL = @p0", c.KeyVal));
			// SeqNo equals the sequence's last value and is the value stored in the row.
			Assert.Equal(Convert.ToDecimal(TestDb.Scalar("select last_value from TKCASE_SEQ")), c.SeqNo.Value);
			Assert.Equal(c.SeqNo.Value, TestDb.Scalar("select SEQNO from TKCASE where KEYVAL = @p0", c.KeyVal));
			// c's lines get 1 and 2, since c was inserted with a null ChildCount. The other
			// parent's line gets 5 from its CHILDCNT of 4, and each parent's CHILDCNT is written
			// back as 2 and 5.
			Assert.Equal(new[] { 1m, 2m, 5m }, lines.Select(l => l.LineNo));
			Assert.Equal(new[] { c.KeyVal, c.KeyVal, other }, lines.Select(l => l.CaseKey));
			Assert.Equal(2m, TestDb.Scalar("select CHILDCNT from TKCASE where KEYVAL = @p0", c.KeyVal));
			Assert.Equal(5m, TestDb.Scalar("select CHILDCNT from TKCASE where KEYVAL = @p0", other));
			Assert.Equal(new[] { 1m, 2m }, notes.Select(n => n.NoteNo));
			Assert.Equal(2m, TestDb.Scalar("select max(NOTENO) from TKNOTE where CASEKEY = @p0", c.KeyVal));
		}

		[Fact]
		public async Task TwoSessionsTakeAParentCountInTurn()
		{
			Tables();
			string parent = TestDb.Unique("K");
			TestDb.Exec("insert into TKCASE (KEYVAL, CHILDCNT) values (@p0, 4)", parent);
			UniformUser user = TestDb.User();
			PkLine first = new PkLine { CaseKey = parent }, second = new PkLine { CaseKey = parent };
			using (var a = TestDb.Session())
			using (var b = TestDb.Session())
			{
				// a takes the count first and commits only after the sleep, which gives b time to
				// reach the parent row. If b did not wait for a's commit, it would also read 4 and
				// both lines would get 5.
				a.BeginTransaction();
				PrimaryKeyGenerator.PopulatePrimaryKeyValues(first, a, user);
				b.BeginTransaction();
				Task other = Task.Run(() => { PrimaryKeyGenerator.PopulatePrimaryKeyValues(second, b, user); b.CommitTransaction(); });
				Thread.Sleep(500);
				a.CommitTransaction();
				await other;
			}
			Assert.Equal(new[] { 5m, 6m }, new[] { first.LineNo, second.LineNo });
			Assert.Equal(6m, TestDb.Scalar("select CHILDCNT from TKCASE where KEYVAL = @p0", parent));
		}

		[Fact]
		public void PreventOverWriteKeepsStringKeysThatAreSet()
		{
			Tables();
			string counter = TestDb.Unique("C"), caseType = ReferenceValueTests.NewCaseType("PO^5C", counter, 0);
			UniformUser user = TestDb.User();
			// KeyVal is preset, RefVal is an empty string and SeqNo is -1.
			var c = new PkCase { KeyVal = "MINE", RefVal = "", CaseType = caseType, SeqNo = -1 };
			using (var session = TestDb.Session())
			{
				session.BeginTransaction();
				// With the prevent-overwrite flag, the set KeyVal is kept, the empty RefVal counts
				// as unset and is filled, and SeqNo is still replaced. The later call without the
				// flag replaces KeyVal but keeps RefVal, and the counter stays at 1.
				PrimaryKeyGenerator.PopulatePrimaryKeyValues(c, session, user, true);
				Assert.Equal("MINE", c.KeyVal);
				Assert.Equal("PO00001", c.RefVal);
				Assert.True(c.SeqNo.Value > 0);
				PrimaryKeyGenerator.PopulatePrimaryKeyValues(c, session, user);
				Assert.Equal(13, c.KeyVal.Length);
				Assert.Equal("PO00001", c.RefVal);
				Assert.Equal(1m, TestDb.Scalar("select CNTRVALUE from CNCOUNTER where CNTRNAME = @p0", counter));
			}
		}
	}
}
