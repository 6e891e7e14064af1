// Notebooks through CnNotebookManager on the database.
using System;
using GALRENO.CentralServices.CN;
using GALRENO.UniformAppServices;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class NotebookTests
	{
		/// <summary>A notebook of module 'EH' with its first page and overflow pages 1, 2, ... (inserted last to first); returns its MDKEYVAL.</summary>
		static string NewNotebook(string notebook, params string[] pages)
		{
			string mdKeyVal = TestDb.Unique("N");
			// USEWORDPROCESSOR 'T' is read back as TrueFalseFieldValue.True.
			TestDb.Exec("insert into CNNOTEBOOK (SUBSYS, MDKEYVAL, USEWORDPROCESSOR, NOTEBOOK) values ('EH', @p0, 'T', @p1)", mdKeyVal, notebook);
			// Pages are inserted last to first, so a correct result proves ordering by SEGM, not
			// by insertion.
			for (int i = pages.Length - 1; i >= 0; i--)
				TestDb.Exec("insert into OCNNOTEBOOK (SUBSYS, MDKEYVAL, DATA, SEGM) values ('EH', @p0, @p1, @p2)", mdKeyVal, pages[i], i + 1);
			return mdKeyVal;
		}

		[Fact]
		public void NotebookIsFoundWithItsOverflowPagesInOrder()
		{
			string mdKeyVal = NewNotebook("Visited site. ", "Owner absent. ", "Letter sent.");
			using (var session = TestDb.Session())
			{
				CnNotebook n = CnNotebookManager.GetCnNotebookFromDb(session, "EH", mdKeyVal);
				Assert.Equal(TrueFalseFieldValue.True, n.UseWordProcessor.Value);
				Assert.Equal("Visited site. ", n.Notebook);
				Assert.True(n.CompleteSourceRetrieved);
				// The complete source is the first page followed by the overflow pages in SEGM
				// order. Another module with the same MDKEYVAL gives null.
				Assert.Equal("Visited site. Owner absent. Letter sent.", n.CompleteSource);
				Assert.Null(CnNotebookManager.GetCnNotebookFromDb(session, "PL", mdKeyVal));
			}
		}

		[Fact]
		public void OverflowTableIsSkippedOnRequestAndKeysAreNeeded()
		{
			string mdKeyVal = NewNotebook("First page. ", "Second page.");
			using (var session = TestDb.Session())
			{
				// With false, the overflow table is not read until GetCompleteNotebook is called.
				CnNotebook n = CnNotebookManager.GetCnNotebookFromDb(session, "EH", mdKeyVal, false);
				Assert.Equal("First page. ", n.Notebook);
				Assert.False(n.CompleteSourceRetrieved);
				Assert.Null(n.CompleteSource);
				Assert.Equal("First page. Second page.", n.GetCompleteNotebook(session));
				// A notebook without MDKEYVAL throws a plain Exception when completed. A null
				// session throws ArgumentNullException.
				Assert.Throws<Exception>(() => new CnNotebook { SubSys = "EH" }.GetCompleteNotebook(session));
				Assert.Throws<ArgumentNullException>(() => CnNotebookManager.GetCnNotebookFromDb(null, "EH", mdKeyVal));
			}
		}
	}
}
