// Document templates through CnDocumentTemplateManager on the database.
using System;
using System.Text;
using GALRENO.CentralServices.CN;
using Xunit;

namespace GALRENO.CentralServices.Tests
{
	public class DocumentTemplateTests
	{
		/// <summary>A template (SUBSYS 'PL') whose Source is a 4-byte prefix and text, with overflow segments 1, 2, ...; returns its DOCID.</summary>
		static string NewTemplate(out string keyVal, string text, params string[] segments)
		{
			string docId = TestDb.Unique("DOC");
			keyVal = TestDb.Unique("T");
			TestDb.Exec("insert into CNDOCTMPL (KEYVAL, SUBSYS, DOCID, PURPOSE, SOURCE) values (@p0, 'PL', @p1, 'Letters', @p2)",
				keyVal, docId, Encoding.ASCII.GetBytes("\0\0\0\u0001" + text));
			// Overflow segments are stored in OCNDOCTMPL under the template's KEYVAL, numbered
			// from 1.
			for (int i = 0; i < segments.Length; i++)
				AddSegment(keyVal, i + 1, segments[i]);
			return docId;
		}

		static void AddSegment(string keyVal, int segm, string data)
		{
			TestDb.Exec("insert into OCNDOCTMPL (KEYVAL, DATA, SEGM) values (@p0, @p1, @p2)", keyVal, Encoding.ASCII.GetBytes(data), segm);
		}

		[Fact]
		public void TemplateIsFoundWithItsCompleteSource()
		{
			string keyVal;
			// Both the main text and a segment hold NUL characters, so the test can check how they
			// come back.
			string docId = NewTemplate(out keyVal, "<doc>\0<a/>", "<b/>", "<c>\0</c></doc>");
			using (var session = TestDb.Session())
			{
				CnDocumentTemplate t = CnDocumentTemplateManager.GetCnDocumentTemplateFromDb(session, "PL", docId, true);
				Assert.Equal(keyVal, t.KeyVal);
				Assert.Equal("Letters", t.Purpose);
				Assert.True(t.CompleteSourceRetrieved);
				// The complete source is the text after the prefix followed by the segments in
				// SEGM order, with each NUL turned into a space.
				Assert.Equal("<doc> <a/><b/><c> </c></doc>", t.CompleteSource);
				// This segment is added after retrieval and is not picked up: GetCompleteSource
				// returns the source the template already holds.
				AddSegment(keyVal, 3, "<more/>");
				Assert.Equal("<doc> <a/><b/><c> </c></doc>", t.GetCompleteSource(session));
			}
		}

		[Fact]
		public void SourceIsCompletedLaterOnRequestAndMissingTemplateOrArgumentIsRefused()
		{
			string keyVal;
			string docId = NewTemplate(out keyVal, "<doc>", "</doc>");
			using (var session = TestDb.Session())
			{
				// With false, the segments are not read. A later GetCompleteSource reads and joins
				// them and sets CompleteSourceRetrieved.
				CnDocumentTemplate t = CnDocumentTemplateManager.GetCnDocumentTemplateFromDb(session, "PL", docId, false);
				Assert.False(t.CompleteSourceRetrieved);
				Assert.Null(t.CompleteSource);
				Assert.Equal("<doc></doc>", t.GetCompleteSource(session));
				Assert.True(t.CompleteSourceRetrieved);
				// Both module and DOCID must match, otherwise the result is null rather than an
				// exception. A null argument throws ArgumentNullException naming that parameter.
				Assert.Null(CnDocumentTemplateManager.GetCnDocumentTemplateFromDb(session, "EH", docId, true));
				Assert.Null(CnDocumentTemplateManager.GetCnDocumentTemplateFromDb(session, "PL", TestDb.Unique("NODOC"), true));
				Assert.Equal("rPersistenceSession", Assert.Throws<ArgumentNullException>(() => CnDocumentTemplateManager.GetCnDocumentTemplateFromDb(null, "PL", docId, true)).ParamName);
				Assert.Equal("strSubSys", Assert.Throws<ArgumentNullException>(() => CnDocumentTemplateManager.GetCnDocumentTemplateFromDb(session, null, docId, true)).ParamName);
				Assert.Equal("strDocumentId", Assert.Throws<ArgumentNullException>(() => CnDocumentTemplateManager.GetCnDocumentTemplateFromDb(session, "PL", null, true)).ParamName);
			}
		}
	}
}
