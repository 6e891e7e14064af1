namespace GALRENO.CentralServices.CN
{
	using System;
	using GALRENO.Persistence;
	using GALRENO.Persistence.QueryObjects;
	using GALRENO.Persistence.ORMetadata;
	using GALRENO.Persistence.UniformSession;
    using GALRENO.UniformAppServices;
    
	/// <summary>
	/// All interaction with the CN_CODE_PARAGRAPH table should pass through this class!
	/// </summary>
	public class CnCodeParagraphManager
	{
        /// <summary>
        /// Caches list name keyed StaticCaches containing CN_CODE_PARAGRAPH objects. This allows
        /// the easy management of cache refreshes.
        /// </summary>
        static private StaticCache m_CnCodeParagraphListCache = new StaticCache();

        /// <summary>
        /// Checks the list cache by list name, then that list's paragraphs by code value. Any miss
        /// goes to the database, which adds a hit to the cache. A code with no row is never cached,
        /// so every request for it queries again.
        /// </summary>
        static public CnCodeParagraph GetCnCodeParagraph(PersistenceSession rPersistenceSession, string strListName,
            string strCodeValue)
        {
            CnCodeParagraphList rCnCodeParagraphList = null;
            CnCodeParagraph rCnCodeParagraph = null;

            rCnCodeParagraphList = (CnCodeParagraphList)m_CnCodeParagraphListCache.GetCachedObject(strListName);
            if (rCnCodeParagraphList != null)
            {
                rCnCodeParagraph = (CnCodeParagraph)rCnCodeParagraphList.CnCodeParagraphs.GetCachedObject(strCodeValue);
            }

            // When the list is cached but the code is not, the cached list is passed on, so the
            // new paragraph joins it rather than replacing it.
            if (rCnCodeParagraph == null)
            {
                rCnCodeParagraph = GetCnCodeParagraphFromDb(rPersistenceSession, strListName, strCodeValue,
                    rCnCodeParagraphList);
            }

			return rCnCodeParagraph;
        }

        static public CnCodeParagraph GetCnCodeParagraphFromDb(PersistenceSession rPersistenceSession,
            string strListName, string strCodeValue)
        {
            return GetCnCodeParagraphFromDb(rPersistenceSession, strListName, strCodeValue, null);
        }

        /// <summary>
        /// Reads one paragraph by list name and code value. On a hit it is added to rParagraphList,
        /// or to a new list that is then cached under strListName. Returns null when no row matches
        /// and leaves the caches unchanged.
        /// </summary>
        static public CnCodeParagraph GetCnCodeParagraphFromDb(PersistenceSession rPersistenceSession,
            string strListName, string strCodeValue, CnCodeParagraphList rParagraphList)
        {
            if (rPersistenceSession == null)
            {
				throw new ArgumentNullException("rPersistenceSession");
            }
            Type typeCnCodeParagraph = typeof(CnCodeParagraph);

			SelectStatement selectStmt = new SelectStatement();
			selectStmt.LoadColumnAndTableListsFromClassMap(
				ORMetadataServer.GetClassToDbMap(typeCnCodeParagraph));

			Expression criteriaClause = new Expression();
			
			criteriaClause.AppendBasicPredicate("LISTNAME", "=", 
				ValueMapper.SqlFormatInputValueForSelect(strListName, SqlDataType.String_Char));
			criteriaClause.AppendBasicPredicate("CODEVALUE", "=", 
				ValueMapper.SqlFormatInputValueForSelect(strCodeValue, SqlDataType.String_Char));

			selectStmt.SearchCondition = new SearchByExpression(criteriaClause);
            CnCodeParagraph rCnCodeParagraph = (CnCodeParagraph)rPersistenceSession.RetrieveObject(
                selectStmt, typeCnCodeParagraph);

            bool addCacheFlag = false;

            if (rCnCodeParagraph != null)
            {
                if (rParagraphList == null)
                {
                    addCacheFlag = true;
                    rParagraphList = new CnCodeParagraphList();
                    rParagraphList.ListName = strListName;
                }

                rParagraphList.CnCodeParagraphs.AddObjectToCache(strCodeValue, rCnCodeParagraph);

                // Only a list created here is added to the list cache. A list passed in is filled
                // but not re-registered.
                if (addCacheFlag) // The dictionary was created locally - cache it
                {
                    m_CnCodeParagraphListCache.AddObjectToCache(strListName, rParagraphList);
                }
            }

            return rCnCodeParagraph;
        }

        /// <summary>
        /// Loads every paragraph of the list and replaces any cached list of that name with a new
        /// one. Returns null rather than an empty array when there are no rows, and the cache is
        /// then left as it was.
        /// </summary>
        static public CnCodeParagraph[] GetCnCodeParagraphsFromDb(PersistenceSession session,  string listName)
        {
            if (session == null)
            {
                throw new ArgumentNullException("rPersistenceSession");
            }

            Type type = typeof(CnCodeParagraph);

            SelectStatement selectStmt = SelectStatementBuilder.BuildStatementWithNewBasicPredicate(type,
                "LISTNAME",
                ValueComparisonOperator.EQUALS,
                SqlFormatter.WrapStringWithApostrophes(listName));

            System.Collections.ArrayList resultList = session.RetrieveObjectList(selectStmt, type);

            if (resultList != null && resultList.Count > 0)
            {
                // We have results to return, cache them before passing them back

                CnCodeParagraphList paraList = new CnCodeParagraphList();
                paraList.ListName = listName;

                foreach (CnCodeParagraph curCodeParagraph in resultList)
                {
                    paraList.CnCodeParagraphs.AddObjectToCache(curCodeParagraph.CodeValue, curCodeParagraph);
                }

                m_CnCodeParagraphListCache.AddObjectToCache(listName, paraList);

                // The returned array holds the same objects that were just cached.
                return (CnCodeParagraph[])resultList.ToArray(typeof(CnCodeParagraph));
            }

            return null;
        }

        /// <summary>
        /// Inserts the supplied paragraph text in the paragraph list in the database.
        /// </summary>
        /// <param name="session">Database session</param>
        /// <param name="user">Uniform User</param>
        /// <param name="paragraphListName">List name that the paragraph should be inserted into</param>
        /// <param name="paragraphText">The paragraph text</param>
        /// <returns>The newly created paragraph inserted in the database</returns>
        static public CnCodeParagraph InsertUniqueCodeParagraph(PersistenceSession session, GALRENO.CentralServices.SC.UniformUser user, string paragraphListName, string paragraphText)
        {
            string newParagraphCode = "";

            if (StringUtils.StringIsNullOrEmpty(paragraphListName))
            {
                throw new ArgumentNullException("paragraphListName", "A paragraph code listname must be supplied");
            }

            if (session == null)
            {
                throw new ArgumentNullException("session", "A valid persistence session object must be supplied");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user", "A valid uniform user object must be supplied");
            }

            // The code is taken from the counter named after the list. The counter is incremented
            // before the key population and insert are attempted.
            CnCodeParagraph paragraph = new CnCodeParagraph();

            // Generate the new code for this paragraph
            newParagraphCode = GenerateNewParagraphCode(session, paragraphListName);

            paragraph.CodeValue = newParagraphCode;
            paragraph.ListName = paragraphListName;
            paragraph.ParagraphText = paragraphText;

            // Populate the auditing fields
            try
            {
                PrimaryKeyGenerator.PopulatePrimaryKeyValues(paragraph, session, user);

                // Insert the new paragraph into the database
                session.InsertObject(paragraph);

                // Send the new paragraph code back to the client.
                return paragraph;
            }
            catch (System.Data.OleDb.OleDbException oleDbException)
            {
                // OLE DB failures are wrapped as UniformException, while a UniformException from
                // key population or insert becomes UniformBusinessLogicException. Both are logged
                // first.
                LogService.ProcessScopedLog.Error("Failed to create new unique paragraph", oleDbException);
                throw new UniformException("Failed to create new unique paragraph", oleDbException);
            }
            catch (UniformException uniformException)
            {
                LogService.ProcessScopedLog.Error("Failed to create new unique paragraph", uniformException);
                throw new UniformBusinessLogicException("Failed to create new unique paragraph", uniformException);
            }
        }

        /// <summary>
        /// Retrieves a new unique code value for the supplcied counter name in the database
        /// </summary>
        /// <exception cref="UniformException">This exception is thrown if the system caught an error creating 
        /// a new code paragraph code.</exception>
        /// <returns>New code paragraph code</returns>
        static private string GenerateNewParagraphCode(PersistenceSession session, string listName)
        {
            try
            {
                string strCodeValue = "";

                // Each CN_CODE_PARAGRAPH table has a counter stored in the CN_CODE_COUNTER table, the counter name
                // always corresponds to the list name.
                string strCounterVal = ReferenceValueGenerator.GetAndIncrementCounterValue(session, listName);
        
                // Pads the counter value to five digits after "U": 7 gives "U00007", 42 gives
                // "U00042", 12345 gives "U12345". A value of six or more digits matches no branch
                // and leaves the code empty.
                if (strCounterVal.Length == 1)
                {
                    strCodeValue = "U0000" + strCounterVal;
                }
        
                else if (strCounterVal.Length == 2)
                {
                    strCodeValue = "U000" + strCounterVal;
                }
        
                else if (strCounterVal.Length == 3)
                {
                    strCodeValue = "U00" + strCounterVal;
                }
        
                else if (strCounterVal.Length == 4)
                {
                    strCodeValue = "U0" + strCounterVal;
                }
        
                else if (strCounterVal.Length == 5)
                {
                    strCodeValue = "U" + strCounterVal;
                }

                LogService.ProcessScopedLog.Debug("New unique paragraph code created: " + strCodeValue);
        
                return (strCodeValue);
            }
            catch (Exception ex)
            {
                // Any failure, including reading the counter, surfaces as UniformException naming
                // the list.
                throw new UniformException("Failed to generate new paragraph code from listname supplied: " + listName, ex);
            }
        }

		/// <summary>
		/// Creates a new paragraph for the supplied text, generating its code from the named counter,
		/// and stores it in the database.
		/// </summary>
		/// <param name="strListName">The name of the list that the tran code belongs to.</param>
		/// <param name="strParagraphText">The text relating to that specific code.</param>
		/// <returns>Returns a string containing the newly generated paragraph code.</returns>
		public static string CreateParagraphCode(PersistenceSession session, GALRENO.CentralServices.SC.UniformUser user, string strListName, string strParagraphText, string CounterNameVal)
		{
			// Key values are populated before the counter is read.
			CnCodeParagraph theParagraph = new CnCodeParagraph();
			theParagraph.ListName = strListName;
			theParagraph.ParagraphText = strParagraphText;

			//set up the last 3 columns
			PrimaryKeyGenerator.PopulatePrimaryKeyValues(theParagraph, session, user);

			SelectStatement counterSelect = new SelectStatement();
			string SelCounter;

			// Quotes are doubled so the name stays inside the literal. A null name searches for an
			// empty counter name.
			SelCounter = "SELECT * FROM CNCOUNTER WHERE CNTRNAME ='" + (CounterNameVal == null ? "" : CounterNameVal.Replace("'", "''")) + "'";

			counterSelect.UseLiteralSQL(SelCounter);

			CnCounter counter = (CnCounter) session.RetrieveObject(counterSelect, typeof (CnCounter));
			if (counter == null)
			{
				throw new RecordDoesNotExistException("There is no CNCOUNTER with a CNTRNAME of \"" + CounterNameVal + "\".");
			}

			//Since returned object handled as NullableTypes.NullableDecimal, have the place get the value
			NullableTypes.NullableDecimal counterVal = counter.Value;
			// Codes use the stored value plus one, which is written back.
			// For example, counter 41 gives code "U00042" and leaves the counter at 42.
			int iCodeNumber = (int)counterVal + 1;
					  //SS_60089 June 16 2004

			if (iCodeNumber.ToString().Length == 1)
			{
				theParagraph.CodeValue = "U0000" + iCodeNumber;
			} 
			else if (iCodeNumber.ToString().Length == 2)
			{
				theParagraph.CodeValue = "U000" + iCodeNumber;
			}
			else if (iCodeNumber.ToString().Length == 3)
			{
				theParagraph.CodeValue = "U00" + iCodeNumber;
			}
			else if (iCodeNumber.ToString().Length == 4)
			{
				theParagraph.CodeValue = "U0" + iCodeNumber;
			}
			else if (iCodeNumber.ToString().Length == 5)
			{
				theParagraph.CodeValue = "U" + iCodeNumber;
			}

			// The insert comes before the counter update, so if the insert throws, the counter is
			// not written.
			session.InsertObject(theParagraph);

			counter.Value = (int)counterVal + 1;
			session.UpdateObject(counter);

			return theParagraph.CodeValue;
		}
		
		/// <summary>
		/// A SECOND CreateParagraphCode method to cater for the fact that we are coming in via a different route. 
		/// </summary>
		public static string CreateParagraphCode(PersistenceSession session, GALRENO.CentralServices.SC.UniformUser user, 
			string strListName, string strParagraphText, string CounterNameVal, int count)
		{
			// The code number is the supplied count as given. This overload never reads or writes
			// the counter, so numbering is up to the caller.
			CnCodeParagraph theParagraph = new CnCodeParagraph();
			theParagraph.ListName = strListName;
			theParagraph.ParagraphText = strParagraphText;

			//set up the last 3 columns
			PrimaryKeyGenerator.PopulatePrimaryKeyValues(theParagraph, session, user);

			SelectStatement counterSelect = new SelectStatement();
			string SelCounter;

			SelCounter = "SELECT * FROM CNCOUNTER WHERE CNTRNAME ='" + (CounterNameVal == null ? "" : CounterNameVal.Replace("'", "''")) + "'";

			counterSelect.UseLiteralSQL(SelCounter);

			//As this is a 2nd method createpagaphcode, the count just needs to be captured.
			int iCodeNumber = count;
			//SS_60089 June 16 2004

			if (iCodeNumber.ToString().Length == 1)
			{
				theParagraph.CodeValue = "U0000" + iCodeNumber;
			} 
			else if (iCodeNumber.ToString().Length == 2)
			{
				theParagraph.CodeValue = "U000" + iCodeNumber;
			}
			else if (iCodeNumber.ToString().Length == 3)
			{
				theParagraph.CodeValue = "U00" + iCodeNumber;
			}
			else if (iCodeNumber.ToString().Length == 4)
			{
				theParagraph.CodeValue = "U0" + iCodeNumber;
			}
			else if (iCodeNumber.ToString().Length == 5)
			{
				theParagraph.CodeValue = "U" + iCodeNumber;
			}

			session.InsertObject(theParagraph);

			return theParagraph.CodeValue;
		}
		
		/// <summary>
		/// A THIRD CreateParagraphCode method to cater for the fact that we are coming in via a different route. 
		/// </summary>
		public static string CreateParagraphCodes(PersistenceSession session, GALRENO.CentralServices.SC.UniformUser user,
			string strListName, string strParagraphText, string CounterNameVal, int LoopCounter)
		{
			// Same five-digit "U" padding as the other overloads, e.g. count 305 gives "U00305".
			CnCodeParagraph theParagraph = new CnCodeParagraph();
			theParagraph.ListName = strListName;
			theParagraph.ParagraphText = strParagraphText;

			//set up the last 3 columns
			PrimaryKeyGenerator.PopulatePrimaryKeyValues(theParagraph, session, user);

			SelectStatement counterSelect = new SelectStatement();
			string SelCounter;

			SelCounter = "SELECT * FROM CNCOUNTER WHERE CNTRNAME ='" + (CounterNameVal == null ? "" : CounterNameVal.Replace("'", "''")) + "'";

			counterSelect.UseLiteralSQL(SelCounter);

			CnCounter counter = (CnCounter) session.RetrieveObject(counterSelect, typeof (CnCounter));
			if (counter == null)
			{
				throw new RecordDoesNotExistException("There is no CNCOUNTER with a CNTRNAME of \"" + CounterNameVal + "\".");
			}

			//Since returned object handled as NullableTypes.NullableDecimal, have the place get the value
			NullableTypes.NullableDecimal counterVal = counter.Value;
			// The code uses the stored value plus one.
			counterVal = counterVal + 1;
			int iCodeNumber = (int) counterVal;
			//SS_60089 June 16 2004

			if (iCodeNumber.ToString().Length == 1)
			{
				theParagraph.CodeValue = "U0000" + iCodeNumber;
			} 
			else if (iCodeNumber.ToString().Length == 2)
			{
				theParagraph.CodeValue = "U000" + iCodeNumber;
			}
			else if (iCodeNumber.ToString().Length == 3)
			{
				theParagraph.CodeValue = "U00" + iCodeNumber;
			}
			else if (iCodeNumber.ToString().Length == 4)
			{
				theParagraph.CodeValue = "U0" + iCodeNumber;
			}
			else if (iCodeNumber.ToString().Length == 5)
			{
				theParagraph.CodeValue = "U" + iCodeNumber;
			}
			#region "Actual Paragraph Code DB Insert"
			session.InsertObject(theParagraph);
			#endregion

			// The counter ends LoopCounter minus one past the number used. For example, counter 10
			// with LoopCounter 5 gives code "U00011" and stores 15. LoopCounter 1 stores 11.
			counter.Value = (int) counterVal + (LoopCounter-1);
			session.UpdateObject(counter);

			return theParagraph.CodeValue;
		}

    }
}
