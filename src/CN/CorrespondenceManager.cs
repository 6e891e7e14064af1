using System;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.UniformAppServices;
using GALRENO.Persistence.ORMetadata;
using GALRENO.CentralServices.SC.Authentication;
using System.Collections;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Represents the database interactions with the CnCorresponndence table.
	/// </summary>
	public class CorrespondenceManager
	{
		
		private PersistenceSession session;

		private AuthenticationCredentials credentials;

        /// <summary>
        /// Defaults to "UNKNOWN" until a caller sets ScreenName.
        /// </summary>
        private String screenName = "UNKNOWN";

		/// <summary>
		/// Constructor which establishes the required persistence to interact with the database.
		/// 
		/// NOTE: This constructor should be avoided as it does not allow consistency control of persistence sessions
		/// </summary>
		/// <param name="session">The persistence session to use for database interactions</param>
		public CorrespondenceManager(PersistenceSession session)
		{
			// Without credentials, a record with an empty KeyValue cannot be created or updated,
			// because key generation needs the current user.
			this.session = session;	
		}

		/// <summary>
		/// Constructor to be used when the credentials supplied have been validated using the authentication mahnager.
		/// This allows the consistency checking of sessions against the authentication credentials.
		/// </summary>
		/// <param name="session">The persistence session to use for database interactions</param>
		/// <param name="credentials">The authenticated set of credentials</param>
		public CorrespondenceManager(PersistenceSession session, AuthenticationCredentials credentials)
		{
			this.session = session;
			this.credentials = credentials;
		}

		/// <summary>
		/// Constructor for cases where we do not pre-validate security credentials.
		/// </summary>
		/// <param name="credentials">Unvalidated AuthenticationCredentials</param>
		public CorrespondenceManager(AuthenticationCredentials credentials)
		{
			this.credentials = credentials;
			// Creates its own session from credentials.DatabaseID rather than sharing a caller's
			// session.
			this.session = new PersistenceSession(credentials.DatabaseID);
		}

		/// <summary>
		/// Gets all of the correspondence records for a given case/report/other correspondence type
		/// </summary>
		/// <param name="moduleTechnicalKey">Case or ongoing management report Technical Key Valuer - the data handled as CHARACTER in the database, so can be no more than 13 characters</param>
		/// <returns>Array of correspondence records</returns>
		public Correspondence[] GetCaseCorrespondence(String moduleTechnicalKey)
		{
			//valid arguments

			if (StringUtils.StringIsNullOrEmpty(moduleTechnicalKey))
				throw new ArgumentNullException("moduleTechnicalKey", "No module technical key supplied");
			
			//build select statement

			SelectStatement selectStmt = SelectStatementBuilder.BuildStatementWithNewBasicPredicate(typeof(Correspondence),"MDKEYVAL",
				ValueComparisonOperator.eq, SqlFormatter.WrapStringWithApostrophes(SqlFormatter.EscapeApostrophes(moduleTechnicalKey))); 
				
			//try to retrieve records from database

			try
			{
				// An empty key is rejected above with ArgumentNullException, even when it is an
				// empty string rather than null. No matching rows give an empty array. Any failure
				// is logged and rethrown as a UniformException with the original as the inner
				// exception.
				ArrayList records = session.RetrieveObjectList(selectStmt, typeof(Correspondence));

				return (Correspondence[])records.ToArray(typeof(Correspondence));
			}
			
			catch(Exception exception)
			{
				LogService.ProcessScopedLog.Error("Error fetching correspondence records for module key: " + moduleTechnicalKey, exception);
				
				throw new UniformException("Error fetching correspondence records", exception);
			}
		}

		/// <summary>
		/// Creates a new correspondence record linking it to a given correspondent, case, ongoing management report etc.
		/// </summary>
		/// <param name="correspondence">The correspondence record to add</param>
		public void CreateCorrespondenceRecord(Correspondence correspondence)
		{
			//validate data

			if (correspondence == null)
			{
				// Each check logs before it throws, so rejected input is recorded even when the
				// caller swallows the exception.
				LogService.ProcessScopedLog.Error("A valid correspondence object must be supplied");
				throw new ArgumentNullException("correspondence", "A valid correspondence object must be supplied");
			} 
			
			if (StringUtils.StringIsNullOrEmpty(correspondence.ModuleCode))
			{
				LogService.ProcessScopedLog.Error("A valid module code must be set on the correspondence object");
				throw new ArgumentException("A valid module code must be set on the correspondence object", "correspondence");
			} 
			
			// Length limits are 2 for ModuleCode and 13 for ModuleKeyValue and KeyValue. Longer
			// values are rejected before any database call.
			if (correspondence.ModuleCode.Length > 2)
			{
				LogService.ProcessScopedLog.Error("Module code should be no more than 2 characters, module code: " + correspondence.ModuleCode);
				throw new ArgumentOutOfRangeException("correspondence", correspondence.ModuleCode, "Module code should be no more than 2 characters");
			} 
			
			if (StringUtils.StringIsNullOrEmpty(correspondence.ModuleKeyValue))
			{
				LogService.ProcessScopedLog.Error("The module key must be populated on the correspondence object supplied");
				throw new ArgumentException("The module key must be populated on the correspondence object supplied", "correspondence");
			} 
			
			if (correspondence.ModuleKeyValue.Length > 13)
			{
				LogService.ProcessScopedLog.Error("Module key is limited to 13 characters: " + correspondence.ModuleKeyValue);
				throw new ArgumentOutOfRangeException("correspondence", correspondence.ModuleKeyValue, "Module key is limited to 13 characters");
			} 
		   
			//if a credentials to populate primary keys with are supplied via the constructor use them. Store the
			//same object in both data fields keeping compatability with the old interface and new overloaded constructors.
			if (StringUtils.StringIsNullOrEmpty(correspondence.KeyValue))
			{
				if (credentials == null)
				{
					LogService.ProcessScopedLog.Error("The Authentication Credentials must be supplied to create a new correspondence record");
					throw new UniformException("The Authentication Credentials must be supplied to create a new correspondence record");
				}
					// Keys are generated only for a record with no KeyValue, and generation needs
					// credentials for the current user. A supplied key is only length-checked.
					PrimaryKeyGenerator.PopulatePrimaryKeyValues(correspondence, session, credentials.CurrentUniformUser);
			}
			else
			{
				if (correspondence.KeyValue.Length > 13)
				{
					LogService.ProcessScopedLog.Error("correspondence keyval is limited to 13 characters: " + correspondence.KeyValue);
					throw new ArgumentOutOfRangeException("correspondence", correspondence.KeyValue, "correspondence keyval is limited to 13 characters");
				} 			
			}

			//Sadly Uniform Mainframe does not escape backslashes prior to saving in it's external doc table. This causes
			//backslashes to be turned into escape sequences in the database - don't know whether this is true of Oracle
			//but it is certainly true of C-ISAM on UNIX. Mainframe seems to escape the escape. The only sane behaviour
			//we can choose to emulate is to be consistent with the way they've done it in the past
			if (!StringUtils.StringIsNullOrEmpty(correspondence.DocumentFile))
				correspondence.DocumentFile = SqlFormatter.EscapeBackSlash(correspondence.DocumentFile);
			
			try
			{
				// Insert failures are logged and wrapped in UniformException with the original as
				// the inner exception.
				session.InsertObject(correspondence);	
			}

			catch(Exception exception)
			{
				LogService.ProcessScopedLog.Error("Error inserting new correspondence record", exception);
				throw new UniformException("Error inserting new correspondence record", exception);
			}
		}

		///<summary>
		///This method updates the correspondence records for mainframe
		///</summary>
		public void UpdateCorrespondenceRecord(Correspondence correspondence)
		{
			//validate data

			if (correspondence == null)
			{
				// Same checks, in the same order, as CreateCorrespondenceRecord. Keep both in step
				// when a rule changes.
				LogService.ProcessScopedLog.Error("A valid correspondence object must be supplied");
				throw new ArgumentNullException("correspondence", "A valid correspondence object must be supplied");
			} 
				
			if (StringUtils.StringIsNullOrEmpty(correspondence.ModuleCode))
			{
				LogService.ProcessScopedLog.Error("A valid module code must be set on the correspondence object");
				throw new ArgumentException("A valid module code must be set on the correspondence object", "correspondence");
			} 

			if (correspondence.ModuleCode.Length > 2)
			{
				LogService.ProcessScopedLog.Error("Module code should be no more than 2 characters, module code: " + correspondence.ModuleCode);
				throw new ArgumentOutOfRangeException("correspondence", correspondence.ModuleCode, "Module code should be no more than 2 characters");
			} 

			if (StringUtils.StringIsNullOrEmpty(correspondence.ModuleKeyValue))
			{
				LogService.ProcessScopedLog.Error("The module key must be populated on the correspondence object supplied");
				throw new ArgumentException("The module key must be populated on the correspondence object supplied", "correspondence");
			} 

			if (correspondence.ModuleKeyValue.Length > 13)
			{
				LogService.ProcessScopedLog.Error("Module key is limited to 13 characters: " + correspondence.ModuleKeyValue);
				throw new ArgumentOutOfRangeException("correspondence", correspondence.ModuleKeyValue, "Module key is limited to 13 characters");
			} 

			if (StringUtils.StringIsNullOrEmpty(correspondence.KeyValue))
			{
				if (credentials == null)
				{
					LogService.ProcessScopedLog.Error("The Authentication Credentials must be supplied to create a new correspondence record");
					throw new UniformException("The Authentication Credentials must be supplied to create a new correspondence record");
				}
				PrimaryKeyGenerator.PopulatePrimaryKeyValues(correspondence, session, credentials.CurrentUniformUser);
			}
			
			else
			{
				if (correspondence.KeyValue.Length > 13)
				{
					LogService.ProcessScopedLog.Error("correspondence keyval is limited to 13 characters: " + correspondence.KeyValue);
					throw new ArgumentOutOfRangeException("correspondence", correspondence.KeyValue, "correspondence keyval is limited to 13 characters");
				} 		
			}

	
			//Sadly Uniform Mainframe does not escape backslashes prior to saving in it's external doc table. This causes
			//backslashes to be turned into escape sequences in the database - don't know whether this is true of Oracle
			//but it is certainly true of C-ISAM on UNIX. Mainframe seems to escape the escape. The only sane behaviour
			//we can choose to emulate is to be consistent with the way they've done it in the past

			if (!StringUtils.StringIsNullOrEmpty(correspondence.DocumentFile))
			{
				correspondence.DocumentFile = SqlFormatter.EscapeBackSlash(correspondence.DocumentFile);
			}

			try
			{
				SelectStatement myCNCORRESSearch = new SelectStatement();
				Expression whereClause = new Expression();

				// Load the select statement with necessary fields
				myCNCORRESSearch.LoadColumnAndTableListsFromClassMap(ORMetadataServer.GetClassToDbMap(typeof(Correspondence)));

				whereClause.AppendBasicPredicate("KEYVAL", ValueComparisonOperator.eq,
					ValueMapper.SqlFormatInputValueForSelect(correspondence.KeyValue,GALRENO.Persistence.ORMetadata.SqlDataType.Varchar));

				myCNCORRESSearch.SearchCondition  = new SearchByExpression(whereClause);

				// Counts rows in CNCORRES with this KEYVAL. Anything other than exactly one row
				// stops the update.
				SelectCountStatement myCountStatement = new SelectCountStatement("CNCORRES", myCNCORRESSearch.SearchCondition);

				int iRowCount=session.SelectCountEx(myCountStatement);

				if (iRowCount != 1)
				{
					throw new UniformException("Correspondence you are trying to update does not exist in database");
				}
			}

			catch(Exception exception)
			{
				LogService.ProcessScopedLog.Error(exception);
				// A plain throw keeps the original stack trace. Failures of the existence check
				// are logged here but not wrapped.
				throw;
			}

			try
			{
				//If Uniform mainframe isn't code status N2, it may trigger a conflict since it's SQL update statements don't contain
				//WHERE V=x clauses. Consequently if we've got the record in our hand and an intervening Uniform application deletes
				//the record and saves another record with the same keyval we'd be none the wiser
				session.UpdateObject(correspondence);
			}
			
			catch(Exception exception)
			{
				LogService.ProcessScopedLog.Error("Error updating correspondence record", exception);
				throw new UniformException("Error updating correspondence record", exception);
			}
		}

		/// <summary>
		/// Batch-wise creation of correspondence records 
		/// </summary>
		/// <param name="correspondenceRecords">The correspondence records to add</param>
		public void CreateCorrespondenceRecords(Correspondence[] correspondenceRecords)
		{
			foreach (Correspondence correspondence in correspondenceRecords)
				CreateCorrespondenceRecord(correspondence);
		}

		public String ScreenName
		{
			get{return screenName;}
			set{screenName = value;}
		}
	}
}
