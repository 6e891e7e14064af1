namespace GALRENO.CentralServices.CN
{
	using System;
	using System.Data;
	using System.Data.OleDb;
	using System.Text;
	using GALRENO.Persistence;
	using GALRENO.Persistence.Auditing;
	using GALRENO.Persistence.QueryObjects;
	using GALRENO.Persistence.ORMetadata;
	using GALRENO.UniformAppServices;
    using GALRENO.DataAccess;

	/// <summary>
	/// Summary description for CnDocumentTemplate.
	/// </summary>
	public class CnDocumentTemplate : IHasRowLevelAuditing
	{
		/// <summary>
		/// The framework's row-level auditing writes CreatedDate and UpdatedDate through the
		/// explicit interface setters below.
		/// </summary>
		public string KeyVal;
		public string SubSys;
		public string DocumentId;
		public string Purpose;
		public string Explain;
		
		public NullableTypes.NullableDateTime CreatedDate;

		NullableTypes.NullableDateTime IHasRowLevelAuditing.UpdateDate
		{
			set { this.UpdatedDate = value; }
		}
		public NullableTypes.NullableDateTime UpdatedDate;

		NullableTypes.NullableDateTime IHasRowLevelAuditing.CreateDate
		{
			set { this.CreatedDate = value; }
		}

		public string U_VERSION;
		public byte[] Source;

		/// <summary>
		/// will hold the complete xml source when GetCompleteSource() is called
		/// </summary>
		private string m_strCompleteSource;

		public string CompleteSource
		{
			get { return this.m_strCompleteSource; }
		}

		/// <summary>
		/// Used to indicate if GetCompleteSource() has been called or not
		/// </summary>
		private bool m_bCheckedForOverFlowSegments = false;

		public bool CompleteSourceRetrieved
		{
			get { return this.m_bCheckedForOverFlowSegments; }
		}

        /// <summary>
        /// Returns the complete data of 'this' instance of <see cref="T:CnDocumentTemplate"/>.
        /// </summary>
        /// <remarks>
        /// Data is stored in the database in segments as defined by the 
        /// <see cref="T:GALRENO.Persistence.ORMetadata.EmbeddedSegmentedByteArrayValueAttribute"/>
        /// named DataOverflowSegmentLength (this length is the same as that used in 
        /// <see cref="T:GALRENO.CentralServices.CN.XmlTemplateWriter"/>). All segments are retrieved and concatenated 
        /// before being returned.
        /// </remarks>
        /// <param name="session">
        /// A <see cref="T:GALRENO.Persistence.PersistenceSession"/> object used to identify the database the complete 
        /// source will be searched in.
        /// </param>
        /// <returns>
        /// The complete document template data. If a failure occurs while retrieving the segments, the failure is 
        /// logged and the data retrieved so far is returned. Note that the document data is supplied without any '\0' 
        /// blanking characters, however the data is supplied without any '\r\n' cariage return and line feed characters 
        /// that may be cached in the database for presentation reasons, all data is supplied flat.
        /// </returns>
	    /// <exception cref="System.ArgumentNullException">
	    /// session is a null reference (Nothing in Visual Basic)</exception>
		public string GetCompleteSource(PersistenceSession session)
		{
			// Text comes from Source minus a 4-byte prefix, followed by the DATA of every
			// OCNDOCTMPL row for KeyVal in SEGM order. After a successful read the string is kept
			// and later calls skip the query. After a failure the flag stays false, so the next
			// call reads again.
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			if (StringUtils.StringIsNullOrEmpty(this.KeyVal))
			{
				throw new System.Exception("Cannot obtain full document template source as there is no primary key data for this object");
			}

			if (!this.CompleteSourceRetrieved)
			{
				IDataReader idrDocTemplate = null;

			    try
			    {
					// Prepare and execute the overflow source retrieval SQL statement
					string strCompleteSrcSql = "SELECT DATA, SEGM from OCNDOCTMPL WHERE KEYVAL=" + SqlFormatter.WrapStringWithApostrophes(this.KeyVal);
					// Ascending SEGM order is what lets simple concatenation rebuild the text in
					// sequence.
					strCompleteSrcSql += " ORDER BY SEGM ASC";
				    
                    OleDbConnection dbConn = UniformAppServices.DbConnection.ConnectionFactory.CreateOledbConnection(session.DatabaseID);
				    
                    idrDocTemplate = OleDbHelper.ExecuteReader(dbConn,
						                            CommandType.Text, strCompleteSrcSql);

					// Get index of required data fields
					int nDataPos = idrDocTemplate.GetOrdinal("DATA");
					int nSegPos = idrDocTemplate.GetOrdinal("SEGM");

					// For segment checking
					byte[] binaryData = null;

					// With fewer than 4 bytes, binaryData stays null and GetString throws, which
					// the catch below logs.
					if(this.Source.Length >= 4)
					{
						binaryData = new byte[this.Source.Length - 4];

						// Remove the 4 segment bytes that lie at the start of a binary array
						System.Array.Copy(this.Source, // Source
											4,           //Byte to start from
											binaryData,  //Destination
											0,           //Start destination from
											this.Source.Length - 4 ); //Num of bytes to copy
					}

					this.m_strCompleteSource = System.Text.Encoding.ASCII.GetString(binaryData);

					while (idrDocTemplate.Read() == true)
					{
						string strSegment = idrDocTemplate.GetValue(nSegPos).ToString();

						// SS_60205: Remove the segment that was added to the initial or previous segment if 
						// insert failed the first time.
						// If the the strSegment was added to the original segment then remove it - dont check it
						// if it has been added to the next segment. That will happen later on.
						if (this.m_strCompleteSource.Length >= strSegment.Length &&
							this.m_strCompleteSource.EndsWith(strSegment))
						{
							this.m_strCompleteSource = this.m_strCompleteSource.Remove(this.m_strCompleteSource.Length - strSegment.Length, strSegment.Length);
						}

						// A row with null DATA adds nothing, but its SEGM has still been trimmed
						// above.
						if (!idrDocTemplate.IsDBNull(nDataPos))
						{
							object objData = idrDocTemplate.GetValue(nDataPos);

                            // Convert the segment data to a string
                            string segmentSubString = System.Text.Encoding.ASCII.GetString((byte[])objData);

							this.m_strCompleteSource += segmentSubString;
						}
					}

					// Set only after every row is read, so any exception leaves it false.
					this.m_bCheckedForOverFlowSegments = true;
				}
				catch (Exception ex)
				{
					// Just ignore any problems
					LogService.ProcessScopedLog.Error("Failed to retrive document template from the database (SUBSYS: " 
                        + this.SubSys + ", DOCID: " + this.DocumentId + ")", ex);
				}
				finally
				{
					if (idrDocTemplate != null)
					{
						idrDocTemplate.Dispose();
					}
				}
				
				// Convert all '\0' to ' '
                this.m_strCompleteSource = StringUtils.TRXToASCII(this.m_strCompleteSource);
			}

			return this.m_strCompleteSource;
		}

	}
}
