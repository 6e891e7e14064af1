using System;
using System.Data;
using System.Data.OleDb;

using GALRENO.DataAccess;
using GALRENO.Persistence;
using GALRENO.Persistence.ORMetadata;
using GALRENO.UniformAppServices;
using GALRENO.UniformAppServices.DbConnection;
using NullableTypes;

using GALRENO.Persistence.Auditing;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for CnCodeParagraph.
	/// </summary>
	public class CnCodeParagraph : IHasRowLevelAuditing
	{
		public string KeyVal;
		public string ListName;
		public string CodeValue;
		public string CodeText;
		public YesNoCharField Historic;
		public string ExtraText;
		public string UseWordProcessor;
		public NullableDateTime CreatedDate;
		public NullableDateTime UpdatedDate;
		public NullableDecimal Inserts;
		/// <summary>Field for U_VERSION attribute for CNCODEPARAGRAPH.</summary>
		public string U_VERSION;

		/// <summary>
		/// Filled by the ORM from the main row. It holds only the first part of a long paragraph.
		/// </summary>
		public string ParagraphText; // This is the small part of the paragraph text that will get populated
									 // by default
		private string m_strCompleteParagraphText;

		/// <summary>
		/// Flag that indicates whether we have tried obtaining the full paragraph text from the
		/// database. We only try to retrieve this the first time.
		/// </summary>
		private bool m_bCheckedForOverFlowSegments = false;
		

		/// <summary>
		/// Indicates whether the full paragraph has been retrieved from the database.
		/// </summary>
		public bool CompleteSourceRetrieved
		{
			get {return m_bCheckedForOverFlowSegments;}
		}

		/// <summary>
		/// This is the complete source of the paragraph. The CNCODEPARAGRAPH table
		/// uses 2 or more text fields to store the paragraph by default and this object 
		/// persistor only retrieves the first of these 2 text fields. To get the complete 
		/// paragraph text you need to use the GetCompleteParagraph on the paragraph
		/// object.
		/// </summary>
		public string CompleteSource
		{
			get {return m_strCompleteParagraphText;}
		}

		/// <summary>
		/// This method attempts to populate the CompleteSource property. 
		/// </summary>
		public string GetCompleteParagraph(PersistenceSession session)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (StringUtils.StringIsNullOrEmpty(this.KeyVal))
			{
				throw new Exception("Cannot obtain full paragraph for this object " +
					"as there is no primary key data for this object");
			}


			// The overflow rows are read at most once per instance after a successful read. On
			// failure the flag stays false, so the next call tries again.
			if (! m_bCheckedForOverFlowSegments)
			{

				IDataReader reader = null;

				string query = "SELECT DATA, SEGM FROM OCNCODEPARA " +
					"WHERE KEYVAL = " + 
					SqlFormatter.WrapStringWithApostrophes(SqlFormatter.EscapeApostrophes(this.KeyVal));
				// Segments must arrive in SEGM order because each one is appended to the end of
				// the text.
				query += " ORDER BY SEGM ASC";
				

				try
				{
					OleDbConnection connection = 	ConnectionFactory.CreateOledbConnection(session.DatabaseID);

					reader = OleDbHelper.ExecuteReader(connection, CommandType.Text, query);

					int iDataOrdinal = reader.GetOrdinal("DATA");
					int iSegmOrdinal = reader.GetOrdinal("SEGM");
					
					// Initialize the value of the complete paragraph to the
					// partial paragraph read from the original query.
					m_strCompleteParagraphText = ParagraphText;

					while (reader.Read())
					{
						string strSegment = reader.GetValue(iSegmOrdinal).ToString();
						// The tail is trimmed only when the text ends exactly with this row's SEGM
						// value. Example: 120 characters ending in a 20-character match keep the
						// first 100 before DATA is appended.
						if (m_strCompleteParagraphText.Length >= strSegment.Length &&
							m_strCompleteParagraphText.EndsWith(strSegment) )
						{
							// As the ORM also brings in the end of the text in the main row all the previous
							// segments we need to snip off the end text. We have to get the end text as we don't know
							// the overall length of the CNCODEPARAGRAPH.PARA column. This can vary.
							m_strCompleteParagraphText = m_strCompleteParagraphText.Remove(
								m_strCompleteParagraphText.Length - strSegment.Length, strSegment.Length);
						}
						// Null DATA adds nothing, but the trimming above has still been applied
						// for that row.
						if (!reader.IsDBNull(iDataOrdinal))
						{
							m_strCompleteParagraphText +=  Convert.ToString(reader.GetValue(iDataOrdinal));
						}
					}

					
					// toggle to ensure we don't do this again.
					m_bCheckedForOverFlowSegments = true;
				}
				catch (Exception ex)
				{
					LogService.ProcessScopedLog.Error("Failed to retrive the full paragraph" +
						" text from the database (Listname: " +
						ListName + ", CodeValue: " + CodeValue + ")", ex);
				}
				finally
				{
					if (reader != null)
					{
						reader.Dispose();
					}
				}
			}

			return m_strCompleteParagraphText;
			
		}
		#region IHasRowLevelAuditing implementation
		NullableDateTime IHasRowLevelAuditing.CreateDate
		{
			set { CreatedDate = value; }
		}

		NullableDateTime IHasRowLevelAuditing.UpdateDate
		{
			set { UpdatedDate = value; }
		}
		#endregion
	}
}
