using System;
using System.Globalization;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;

namespace GALRENO.CentralServices.CN
{
	public class  DiaryManager 
	{
		private PersistenceSession session;

		#region Private Constructor
		private DiaryManager()
		{
		}
		#endregion
              
		#region Diary Item Management Static Methods

		/// <summary>
		/// Each built item gets its own key first, and then all are inserted in one call. A null or
		/// empty build result does nothing.
		/// </summary>
		public static void GenerateDiaryItemsForNewDomainObject(IGeneratesDiaryItems diaryGenerator,PersistenceSession persistSession,SC.UniformUser currentUser)
		{
			CNDiaryItem[] diaryItemArray = diaryGenerator.BuildNewDiaryRecords();

			if(diaryItemArray!=null && diaryItemArray.Length > 0 )
			{
                foreach (CNDiaryItem diaryItem in diaryItemArray)
                {
				    //Assign technical key using the CentralServices
 			    	PrimaryKeyGenerator.PopulatePrimaryKeyValues(diaryItem,persistSession,currentUser);
                }
				//Insert the Diary items
				persistSession.InsertObjects((object[])diaryItemArray);		
			} 
		}
	
		/// <summary>
		/// Only rows created by SYSTEM (any case) whose MDKEYVAL2 is among the generator's
		/// assignable key values are returned. So diary entries made by users are never updated or
		/// deleted by consolidation. This returns null, not an empty array, when there are no keys.
		/// </summary>
		private static CNDiaryItem[] getDatabaseDiaryItems(IGeneratesDiaryItems diaryGenerator,PersistenceSession persistSession)
		{
			System.Collections.Hashtable assignableDiaryKeys=diaryGenerator.GetAssignableDiaryPKeys();
			if(assignableDiaryKeys!=null)
			{
				if(assignableDiaryKeys.Count>0)
				{					
					bool first=true;				
					string sqlINClause=" MDKEYVAL2 IN (";
					
					// The Hashtable's values, not its keys, form the IN list.
					foreach(string pKeyVal2 in assignableDiaryKeys.Values)
					{						
						if(!first)
						{
							sqlINClause +=", " ;
						}
						else
						{
							first=false;
						}									
						
						// Quotes are doubled so each value stays a single SQL string literal. A
						// null value becomes ''.
						sqlINClause = sqlINClause + "'" + ("" + pKeyVal2).Replace("'", "''") + "'" ;
					};
					
					sqlINClause +=")";


					string whereClause= " WHERE " + sqlINClause ;					
					whereClause= whereClause + " AND UPPER(CREATEDBY)='SYSTEM'";                    
					SelectStatement selStat=new SelectStatement("SELECT * FROM CNDIARYREC " + whereClause);
					Type diaryObjType=typeof(CNDiaryItem);
					return (CNDiaryItem[]) persistSession.RetrieveObjectList(selStat,diaryObjType).ToArray(diaryObjType);
				}
			}
			return null;
		}

		/// <summary>
		/// This returns items for one officer and module whose DIDATE lies between the two dates,
		/// both ends inclusive.
		/// </summary>
		public static CNDiaryItem[] getOfficerDairyItems(string officerCode,PersistenceSession persistSession,string moduleCode,DateTime startDate,DateTime endDate)
		{	

			SelectStatement selstat=new SelectStatement();
			Expression exp=new Expression();

			selstat.LoadColumnAndTableListsFromClassMap(ORMetadataServer.GetClassToDbMap(typeof(CNDiaryItem)));

			exp.AppendBasicPredicate("DIOFFICER",ValueComparisonOperator.Equals,ValueMapper.SqlFormatInputValueForSelect(officerCode,SqlDataType.SqlString));
			exp.AppendBasicPredicate("SUBSYS",ValueComparisonOperator.Equals,ValueMapper.SqlFormatInputValueForSelect(moduleCode,SqlDataType.SqlString));

			// The literals are written day/month/year whatever the thread culture, to fit the
			// DD/MM/YYYY mask. Time of day is dropped from both bounds.
			exp.AppendBetweenPredicate("DIDATE","to_date('"+startDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)+"','DD/MM/YYYY')","to_date('"+endDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)+"','DD/MM/YYYY')");

			selstat.SearchCondition=new SearchByExpression(exp);
				
			Type diaryObjType=typeof(CNDiaryItem);
			return (CNDiaryItem[]) persistSession.RetrieveObjectList(selstat,diaryObjType).ToArray(diaryObjType);
		}
        public static CNDiaryItem[] getDairyItemsByMDkeyval(PersistenceSession persistSession, string[] mdkeyvals)
        {

            SelectStatement selstat = new SelectStatement();
            Expression exp = new Expression();

            selstat.LoadColumnAndTableListsFromClassMap(ORMetadataServer.GetClassToDbMap(typeof(CNDiaryItem)));

            exp.AppendInPredicate("MDKEYVAL", ValueMapper.SqlFormatInputValueForSelect(mdkeyvals, SqlDataType.SqlString));
      
            selstat.SearchCondition = new SearchByExpression(exp);
            Type diaryObjType = typeof(CNDiaryItem);
            return (CNDiaryItem[])persistSession.RetrieveObjectList(selstat, diaryObjType).ToArray(diaryObjType);
        }
        

        public static CNDiaryItem[] getDairyItemsByMDkeyval2(PersistenceSession persistSession, string[] mdkeyvals2)
        {

            SelectStatement selstat = new SelectStatement();
            Expression exp = new Expression();

            selstat.LoadColumnAndTableListsFromClassMap(ORMetadataServer.GetClassToDbMap(typeof(CNDiaryItem)));

            exp.AppendInPredicate("MDKEYVAL2", ValueMapper.SqlFormatInputValueForSelect(mdkeyvals2, SqlDataType.SqlString));

            selstat.SearchCondition = new SearchByExpression(exp);

            Type diaryObjType = typeof(CNDiaryItem);
            return (CNDiaryItem[])persistSession.RetrieveObjectList(selstat, diaryObjType).ToArray(diaryObjType);
        }
        /// <summary>
        /// This brings the SYSTEM diary rows into line with what the generator builds now, matching
        /// items by DiaryKey. Matched items are updated in place, new ones are inserted, and rows
        /// no longer built are deleted.
        /// </summary>
        public static void ConsolidateDiaryItemsWithDataBase(IGeneratesDiaryItems diaryGenerator,PersistenceSession persistSession,SC.UniformUser currentUser)
		{
			//Diary Items from database
			CNDiaryItem[] databaseDiaryItems=getDatabaseDiaryItems(diaryGenerator,persistSession);
	
			//No records are associated with the current diarised object in the database
			if( databaseDiaryItems ==null || databaseDiaryItems.Length ==0)
			{
				// Nothing system-created exists yet, so every built item is inserted as new.
				GenerateDiaryItemsForNewDomainObject( diaryGenerator,persistSession,currentUser);				
			}
			else
			{
				//CNDiaryItem array from current domain object implementation
				CNDiaryItem[] currentDiaryItems = diaryGenerator.BuildNewDiaryRecords();
				// Nothing built now: every SYSTEM row found is deleted below.
				if (currentDiaryItems == null)
				{
					currentDiaryItems = new CNDiaryItem[0];
				}

				//The diary rec are associated with the current diarised object in the database
				//Now Consolidate the two sets together: Database and diary Implementation
				
				//Work off the Database to work out if we need to delete anything
				//Work off the Current to work out if we need to insert a new item
			      	
				//First of all deal with Inserting new Diary Items / Updating existing Diary Items
				bool existingMatch=false;
				foreach(CNDiaryItem currentDiaryItem in currentDiaryItems)
				{
					existingMatch=false;         
					foreach(CNDiaryItem dbDiaryItem in databaseDiaryItems)
					{
						if(dbDiaryItem.DiaryKey==currentDiaryItem.DiaryKey)
						{
							existingMatch=true;
							//Assign the alreadu existing KEYVAL from the databaseDiaryItem
							//technicalKeyValue to allow an update of the existing row to occur
							currentDiaryItem.KeyVal=dbDiaryItem.KeyVal;
							// Copying the stored KeyVal makes UpdateObject target the existing row
							// instead of creating another.
							persistSession.UpdateObject(currentDiaryItem);
							break;	
						}
					}

					if(!existingMatch)
					{
						//This has triggered a new Diary Record Requirement	in the database
                        PrimaryKeyGenerator.PopulatePrimaryKeyValues(currentDiaryItem, persistSession, currentUser);
                        persistSession.InsertObject(currentDiaryItem);						
					}
				}

				//Now Deal with Diary Items which already exist in the db but no need exists for them anymore
				//therefore require deletion from the DB Dairy Table
				bool existingItemStillRequired;
				// This runs after the insert/update pass. A database row survives only if some
				// built item has the same DiaryKey.
				foreach(CNDiaryItem dbDiaryItem in databaseDiaryItems)
				{
					existingItemStillRequired=false;
					foreach(CNDiaryItem currentDiaryItem in currentDiaryItems)
					{ 
						existingItemStillRequired=false;
						if(dbDiaryItem.DiaryKey==currentDiaryItem.DiaryKey)
						{
							existingItemStillRequired=true;							
							break;	
						}
					}

					if(!existingItemStillRequired)
					{
						//The item will not be needed anymore can be deleted from database
						persistSession.DeleteObject(dbDiaryItem);						
					}
				}
			}

		}

		public static void CreateNewDiaryItem(PersistenceSession persistenceSession,CNDiaryItem diaryItem)
		{
			persistenceSession.InsertObject(diaryItem);
		}

		public static void DeleteDiaryItem(PersistenceSession persistenceSession,CNDiaryItem diaryItem)
		{
			persistenceSession.DeleteObject(diaryItem);
		}
		
		#endregion
	}

}
