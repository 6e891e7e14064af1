using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

using NullableTypes;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.DataAccess;
using GALRENO.UniformAppServices;
using GALRENO.UniformAppServices.DbConnection;


namespace GALRENO.CentralServices.CN
{
	#region CnCodeManager

	/// <summary>
	/// Static-only service. The two caches are shared by every caller in the process. In this
	/// class, code lists leave the cache only through RemoveCodeListFromCache, and field-name
	/// mappings are never removed here.
	/// </summary>
	public class CnCodeManager
	{
		// static data
		private static StaticCache m_CodeListCache = new StaticCache();
		/// <summary>
		/// Maps a field name to its code list name. Several field names can map to the same list.
		/// </summary>
		private static StaticCache m_FieldNameToCodeListMap = new StaticCache();


		/// <summary>
		/// Private so the class is used only through its static members.
		/// </summary>
		private CnCodeManager()
		{
		}


		#region validation methods

		/// <summary>
		/// Validates a CNCODELIST list name and code value pair.
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strListName">The CnCodeList list name string.</param>
		/// <param name="strCodeValue">The code value.</param>
		/// <exception cref="GALRENO.UniformAppServices.RecordDoesNotExistException"/>
		/// <exception cref="InvalidCnCodeValueException"/>
		public static void ValidateCnCodeValueByListName(PersistenceSession session, string strListName, string strCodeValue)
		{
			// A null or empty code value counts as valid and skips every lookup, including the
			// list name check.
			if (StringUtils.StringIsNullOrEmpty(strCodeValue))
			{
				return;
			}

			if (StringUtils.StringIsNullOrEmpty(strListName))
			{
				throw new ArgumentNullException("strListName", "No LISTNAME parameter was specified.");
			}

			CnCodeList list = GetCnCodeListByListName(session, strListName);

			if (list == null)
			{
				// Given CnCodeMap ListName is not valid.
				throw new RecordDoesNotExistException("There is no CNCODELIST with a LISTNAME of \""+strListName+"\".");
			}
			// A miss against the cached list is not final. The list is flushed and reloaded once,
			// so codes added to the database since caching are accepted without a restart.
			if (! list.CodeValueExistsInList( strCodeValue ))
			{
				// If the code value don't match, refresh the list from the database and try again.
				list = refreshCodeListFromDb(session, strListName);

				// The list was cached earlier but is no longer found on reload.
				if (list == null)
				{
					throw new RecordDoesNotExistException("The CNCODELIST with a LISTNAME of \""+strListName+"\" has been deleted from the database.");
				}
				if (! list.CodeValueExistsInList( strCodeValue ))
				{
					throw new InvalidCnCodeValueException(strListName, strCodeValue, "The code value provided for this field is invalid.");
				}
			}
		}

		/// <summary>
		/// Validates a CNCODELIST list name and code value pair.
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strListName">The CnCodeList list name string.</param>
		/// <param name="strCodeValue">The code value.</param>
		/// <exception cref="GALRENO.UniformAppServices.RecordDoesNotExistException"/>
		/// <exception cref="InvalidCnCodeValueException"/>
		public static void ValidateCnCodeValueByListName(PersistenceSession session, string strListName, string strCodeValue, string codeCategory)
		{
			if (StringUtils.StringIsNullOrEmpty(strCodeValue))
			{
				return;
			}

			if (StringUtils.StringIsNullOrEmpty(strListName))
			{
				throw new ArgumentNullException("strListName", "No LISTNAME parameter was specified.");
			}

			CnCodeList list = GetCnCodeListByListName(session, strListName);

			if (list == null)
			{
				// Given CnCodeMap ListName is not valid.
				throw new RecordDoesNotExistException("There is no CNCODELIST with a LISTNAME of \""+strListName+"\".");
			}
			// Same flush-and-retry as the uncategorised overload, but the match also takes the
			// category into account.
			if (! list.CodeValueExistsInList( strCodeValue, codeCategory ))
			{
				// If the code value don't match, refresh the list from the database and try again.
				list = refreshCodeListFromDb(session, strListName);

				if (list == null)
				{
					throw new RecordDoesNotExistException("The CNCODELIST with a LISTNAME of \""+strListName+"\" has been deleted from the database.");
				}
				if (! list.CodeValueExistsInList( strCodeValue, codeCategory ))
				{
					throw new InvalidCnCodeValueException(strListName, strCodeValue, codeCategory, "The code value provided for this field is invalid.");
				}
			}
		}

		/// <summary>
		/// Validates a CNCODELIST list name and code value pair.
		/// </summary>
		/// <param name="strFieldName">The CnCodeList field name string.</param>
		/// <param name="strCodeValue">The code value.</param>
		/// <exception cref="GALRENO.UniformAppServices.RecordDoesNotExistException"/>
		/// <exception cref="InvalidCnCodeValueException"/>
		public static void ValidateCnCodeValueByFieldName(PersistenceSession session, string strFieldName, string strCodeValue)
		{
			if (StringUtils.StringIsNullOrEmpty(strCodeValue))
			{
				return;
			}
			string strListName = GetCnCodeListNameByFieldName(session, strFieldName);
			// Throws InvalidCnCodeValueException from the name lookup if the field has no
			// CNCODELSNM row.
			ValidateCnCodeValueByListName(session, strListName, strCodeValue);
		}

		/// <summary>
		/// Validates a CNCODELIST list name and code value pair.
		/// </summary>
		/// <param name="strFieldName">The CnCodeList field name string.</param>
		/// <param name="strCodeValue">The code value.</param>
		/// <exception cref="GALRENO.UniformAppServices.RecordDoesNotExistException"/>
		/// <exception cref="InvalidCnCodeValueException"/>
		public static void ValidateCnCodeValueByFieldName(PersistenceSession session, string strFieldName, string strCodeValue, string codeCategory)
		{
			if (StringUtils.StringIsNullOrEmpty(strCodeValue))
			{
				return;
			}
			// An empty category skips validation entirely. It does not fall back to the
			// uncategorised check.
			if (StringUtils.StringIsNullOrEmpty(codeCategory))
			{
				return;
			}
			string strListName = GetCnCodeListNameByFieldName(session, strFieldName);
			ValidateCnCodeValueByListName(session, strListName, strCodeValue, codeCategory);
		}

		/// <summary>
		/// After the cache entry is removed, the lookup reloads from the database and re-caches the
		/// result. It returns null if the list no longer exists.
		/// </summary>
		public static CnCodeList refreshCodeListFromDb(PersistenceSession session, string strListName)
		{
			// Flush out the cached CnCode List and requery the database.
			RemoveCodeListFromCache(strListName);
			return GetCnCodeListByListName(session, strListName);
		}
		#endregion


		#region CnCodeList accessor methods


		/// <summary>
		/// Retrieves a CnCodeList by CnCodeList Name.
		/// Codes Values with blank in the historic column are return as approved and 
		/// historic code values are not returned. The result
		/// is indirectly cached by the not so visible getCachedCodeList function.
		/// </summary>
		/// <param name="strListName">The string specifying the name of the CodeList.</param>
		/// <returns>A CnCodeList object instance, or null.</returns>
		public static CnCodeList GetCnCodeListByListName(PersistenceSession session, string strListName)
		{
			// On a cache miss the list is loaded with no ordering and without historic codes. This
			// is the form every cached list has.
			CnCodeList list = getCachedCodeList(strListName);

			if (list == null)
			{
				list = GetCnCodeListFromDb(session, strListName);

				// A missing list is not cached, so each request for an unknown name goes to the
				// database again.
				if (list != null)
				{
					addCodeListToCache(strListName, list);
				}
			}
			return list;
		}


		/// <summary> Finds the name of the code list associated with the given field.
		/// </summary>
		/// <remarks> The code list name is often the same as the field name -- that's
		///           why we are here -- but there are multiple fields that make 
		///		  reference to the same code list (eg. ContactType & ProvBMType)
		///		  and there are also fields that require a filter on the code 
		///		  category to get their codes (eg. EDSubjects).
		/// </remarks>
		public static string GetCnCodeListNameByFieldName(PersistenceSession session, string strFieldName)
		{
			string strListName = null;
			// Field-name mappings are cached with no expiry. A field repointed in CNCODELSNM keeps
			// its old list name until the process restarts.
			if ( m_FieldNameToCodeListMap.Hashtable.ContainsKey(strFieldName) )
			{
				strListName = (string) m_FieldNameToCodeListMap.GetCachedObject( strFieldName );
			}
			else
			{
				// Apostrophes are escaped before the field name is pasted into the SQL text.
				string strEscapedFieldName = SqlFormatter.EscapeApostrophes(strFieldName);
                
				SelectStatement select = new SelectStatement("SELECT * FROM CNCODELSNM " +
					"WHERE FIELDNAME='" + strEscapedFieldName + "'");

				CnCodeListName codeListName = (CnCodeListName) session.RetrieveObject(select, typeof(CnCodeListName));
				if (codeListName == null)
				{
					// An unknown field is reported as an invalid code value, not as a missing
					// record.
					throw new InvalidCnCodeValueException("The specified CnCodeList field name \""+ strFieldName + "\" does not exist.");
				}
				strListName = codeListName.ListName;
				// Both hits and loads go through the same map that GetCnCodeListFromDb also fills.
				m_FieldNameToCodeListMap.AddObjectToCache( strFieldName, strListName );
			}
			return strListName;
		}


		/// <summary>
		/// Retrieves a CnCodeList from the cache using CnCodeList name after looking up the code-list by field name.
		/// </summary>
		/// <param name="strFieldName">The string specifying the field name that is the key to finding a CnCodeList.</param>
		/// <returns>A CnCodeList object instance, or null.</returns>
		public static CnCodeList GetCnCodeListByFieldName(PersistenceSession session, string strFieldName)
		{
			string strListName = GetCnCodeListNameByFieldName(session, strFieldName);
			return GetCnCodeListByListName( session, strListName );
		}


		/// <summary>
		/// Retrieves a CnCodeList by CnCodeList field name
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strFieldName">The string specifying the name of the CodeList field.</param>
		/// <returns>A CnCodeList object instance, or null.</returns>
		public static CnCodeList GetCnCodeListFromDbByFieldName(PersistenceSession session, string strFieldName)
		{
			// These overloads bypass the list cache and always query the database.
			return GetCnCodeListFromDbByFieldName(session, strFieldName, null, false);
		}


		/// <summary>
		/// Retrieves a CnCodeList by CnCodeList field name
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strFieldName">The string specifying the name of the CodeList field.</param>
		/// <param name="bShowHistoricCodes">Historic codes are not shown if the value of this parameteris false.</param>
		/// <returns>A CnCodeList object instance, or null.</returns>
		public static CnCodeList GetCnCodeListFromDbByFieldName(PersistenceSession session, string strFieldName, bool bShowHistoricCodes)
		{
			return GetCnCodeListFromDbByFieldName(session, strFieldName, null, bShowHistoricCodes);
		}


		/// <summary>
		/// Retrieves a CnCodeList by CnCodeList field name
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strFieldName">The string specifying the name of the CodeList field.</param>
		/// <param name="codeValueOrderBys">The OrderBys object determines the order of the result set.</param>
		/// <returns>A CnCodeList object instance, or null.</returns>
		public static CnCodeList GetCnCodeListFromDbByFieldName(PersistenceSession session, string strFieldName, OrderBys codeValueOrderBys)
		{
			return GetCnCodeListFromDbByFieldName(session, strFieldName, codeValueOrderBys, false);
		}


		/// <summary>
		/// Retrieves a CnCodeList by CnCodeList field name
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strFieldName">The string specifying the name of the CodeList field.</param>
		/// <param name="codeValueOrderBys">The OrderBys object determines the order of the result set.</param>
		/// <param name="bShowHistoricCodes">Historic codes are not shown if the value of this parameteris false.</param>
		/// <returns>A CnCodeList object instance, or null.</returns>
		public static CnCodeList GetCnCodeListFromDbByFieldName(PersistenceSession session, string strFieldName, OrderBys codeValueOrderBys, bool bShowHistoricCodes)
		{
			string listName = GetCnCodeListNameByFieldName(session, strFieldName);
			CnCodeList codelist = GetCnCodeListFromDb(session, listName, codeValueOrderBys, bShowHistoricCodes);

			// If the given fieldname is not equal to its listname, fix the listname field of 
			// the codelist and its codes to show the fieldname so that the codelist wont 
			// cause any confusions to the clients calling this function.
			if (codelist != null && strFieldName != listName)
			{
				codelist.ListName = strFieldName;
				foreach (CnCode code in codelist.CodeValues)
				{
					code.ListName = strFieldName;
				}
			}
			return codelist;
		}


		/// <summary>
		/// Gets the matching CNCODELIST by list name from the database.
		/// </summary>
		public static CnCodeList GetCnCodeListFromDb(PersistenceSession session, string strListName)
		{
			return GetCnCodeListFromDb(session, strListName, null, false);
		}


		public static CnCodeList GetCnCodeListFromDb(PersistenceSession session, string strListName, bool bShowHistoricCodes)
		{
			return GetCnCodeListFromDb(session, strListName, null, bShowHistoricCodes);
		}


		public static CnCodeList GetCnCodeListFromDb(PersistenceSession session, 
			string strListName, OrderBys codeValueOrderBys)
		{
			return GetCnCodeListFromDb(session, strListName, codeValueOrderBys, false);
		}


		/// <summary>
		/// Retrieves a CnCodeList by CnCodeList Name.
		/// Codes Values with blank in the historic column are return as approved and 
		/// historic code values are not returned
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strListName">The string specifying the name of the CodeList.</param>
		/// <param name="codeValueOrderBys">The OrderBys object determines the order of the result set.</param>
		/// <param name="bShowHistoricCodes">Historic codes are not shown if the value of this paramater is false.</param>
		/// <returns>A CnCodeList object instance, or null.</returns>
		public static CnCodeList GetCnCodeListFromDb(PersistenceSession session, string strListName, OrderBys codeValueOrderBys, bool bShowHistoricCodes)
		{
			// Loads directly from the database. The result is not added to m_CodeListCache here,
			// so repeated calls re-query.
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (StringUtils.StringIsNullOrEmpty(strListName))
			{
				throw new ArgumentException("Code List name cannot be null or empty.", "strListName");
			}

			CnCodeList list;
			
			string escapedListName = SqlFormatter.EscapeApostrophes(strListName);
			// From here on the name includes its quotes, so the same string can be dropped into
			// both the raw SQL and the predicate value.
			escapedListName = SqlFormatter.WrapStringWithApostrophes(escapedListName);
			

			string strSQLQuery = "SELECT * FROM CNCODELIST WHERE LISTNAME=" + escapedListName;
			list = (CnCodeList) session.RetrieveObject(strSQLQuery, typeof(CnCodeList));

			if (list != null)
			{
				// Records which filter was used, so holders of the list know whether historic
				// codes are in it.
				list.ShowsHistoricCodeValues = bShowHistoricCodes;
				Expression whereClause = new Expression();
				whereClause.AppendBasicPredicate("LISTNAME", "=", escapedListName);
				if (bShowHistoricCodes == false)
				{
					// The historic filter is applied in SQL, so hidden codes never reach
					// CodeValues.
					whereClause.AppendANDExpression(HideHistoricCodeValuesExpression());
				}
				Type typeToQuery = typeof(CnCode);
				SelectStatement codeValueSelect = SelectStatementBuilder.BuildStatement(typeToQuery, whereClause);
				// A null OrderBys leaves the database order.
				codeValueSelect.OrderBys = codeValueOrderBys;

				ArrayList codeValueList = session.RetrieveObjectList(codeValueSelect, typeToQuery);

				list.CodeValues = codeValueList;

				// Cache up the field mapping while we're here.
				typeToQuery = typeof(CnCodeListName);
				// Side effect: every field name pointing at this list is cached. Later field-name
				// lookups for the same list then skip their own query.
				SelectStatement cnCodeListNameSelect = SelectStatementBuilder.BuildStatementWithNewBasicPredicate(typeToQuery, "LISTNAME", "=", escapedListName);
				// This refills m_FieldNameToCodeListMap with a 1-to-many mapping multiple records
				// from the CNCODELSNM table to the same CNCODELIST.
				CnCodeListName[] codelsnm = (CnCodeListName[]) session.RetrieveObjectList(cnCodeListNameSelect, typeToQuery).ToArray(typeToQuery);
				if (codelsnm != null)
				{
					foreach (CnCodeListName cnCodeListName in codelsnm)
					{
						m_FieldNameToCodeListMap.AddObjectToCache(cnCodeListName.FieldName, strListName);
					}
				}
			}
			// Null when no CNCODELIST row has this name. In that case no code or field-name
			// queries run.
			return list;
		}


		public static CnCodeList GetCnCodeListByCategoryFromDb(PersistenceSession session, string strListName,
			string category)
		{
			return GetCnCodeListByCategoryFromDb(session, strListName, category, null, false);
		}


		public static CnCodeList GetCnCodeListByCategoryFromDb(PersistenceSession session, string strListName,
			string category, bool bShowHistoricCodes)
		{
			return GetCnCodeListByCategoryFromDb(session, strListName, category, null, bShowHistoricCodes);
		}


		public static CnCodeList GetCnCodeListByCategoryFromDb(PersistenceSession session, string strListName,
			string category, OrderBys codeValueOrderBys)
		{
			return GetCnCodeListByCategoryFromDb(session, strListName, category, codeValueOrderBys, false);
		}


		/// <summary>
		/// Retrieves a CnCodeList by CnCodeList Name, filtering on code category too!
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strListName">The string specifying the name of the CodeList.</param>
		/// <param name="category">The string specifying the code category.</param>
		/// <param name="codeValueOrderBys">The OrderBys object determines the order of the result set.</param>
		/// <param name="bShowHistoricCodes">Historic codes are not shown if the value of this paramater is false.</param>
		/// <returns>A CnCodeList object instance, or null.</returns>
		public static CnCodeList GetCnCodeListByCategoryFromDb(PersistenceSession session, string strListName,
			string category, OrderBys codeValueOrderBys, bool bShowHistoricCodes)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (StringUtils.StringIsNullOrEmpty(strListName))
			{
				throw new ArgumentException("Code List name cannot be null or empty.", "strListName");
			}

			CnCodeList list;
			
			string escapedListName = SqlFormatter.EscapeApostrophes(strListName);
			escapedListName = SqlFormatter.WrapStringWithApostrophes(escapedListName);
			
			string strSQLQuery = "SELECT * FROM CNCODELIST WHERE LISTNAME=" + escapedListName;
			list = (CnCodeList) session.RetrieveObject(strSQLQuery, typeof(CnCodeList));

			if (list != null)
			{
				list.ShowsHistoricCodeValues = bShowHistoricCodes;
				Expression whereClause = new Expression();
				whereClause.AppendBasicPredicate("LISTNAME", "=", escapedListName);


				string escapedCategoryName = SqlFormatter.EscapeApostrophes( category );
				escapedCategoryName = SqlFormatter.WrapStringWithApostrophes(escapedCategoryName);

				Expression ccat = new Expression();
				// A code matches when its CODECAT equals the category, equals 'ANY', or is null.
				// For category "X", codes marked "X", "ANY" or left blank are all returned.
				ccat.AppendBasicPredicate("CODECAT", ValueComparisonOperator.EqualTo, escapedCategoryName);

				Expression ccatAny = new Expression();
				ccatAny.AppendBasicPredicate("CODECAT", ValueComparisonOperator.EqualTo, SqlFormatter.WrapStringWithApostrophes("ANY"));

				Expression ccatNull = new Expression();
				ccatNull.AppendIsNullPredicate("CODECAT");

				// The three category tests are OR-ed inside their own expression before being
				// AND-ed with the list name. This keeps the OR from widening the list name match.
				ccat.AppendORExpression(ccatAny);
				ccat.AppendORExpression(ccatNull);

				whereClause.AppendANDExpression(ccat);

				if (bShowHistoricCodes == false)
				{
					whereClause.AppendANDExpression(HideHistoricCodeValuesExpression());
				}

				Type typeToQuery = typeof(CnCode);
				SelectStatement codeValueSelect = SelectStatementBuilder.BuildStatement(typeToQuery, whereClause);
				codeValueSelect.OrderBys = codeValueOrderBys;

				ArrayList codeValueList = session.RetrieveObjectList(codeValueSelect, typeToQuery);

				list.CodeValues = codeValueList;

				// Cache up the field mapping while we're here.
				typeToQuery = typeof(CnCodeListName);
				// Same field-name caching side effect as the uncategorised load.
				SelectStatement cnCodeListNameSelect = SelectStatementBuilder.BuildStatementWithNewBasicPredicate(
					typeToQuery, "LISTNAME", "=", escapedListName);
				// This refills m_FieldNameToCodeListMap with a 1-to-many mapping multiple records
				// from the CNCODELSNM table to the same CNCODELIST.
				CnCodeListName[] codelsnm = (CnCodeListName[]) session.RetrieveObjectList(cnCodeListNameSelect, typeToQuery).ToArray(typeToQuery);
				if (codelsnm != null)
				{
					foreach (CnCodeListName cnCodeListName in codelsnm)
					{
						m_FieldNameToCodeListMap.AddObjectToCache(cnCodeListName.FieldName, strListName);
					}
				}
			}
			return list;
		}


		/// <summary>
		/// Returns a fresh expression on each call, so callers can append to it freely. A code
		/// counts as current when HISTORIC is 'F', 'N', null or an empty string. Any other value
		/// hides it.
		/// </summary>
		public static Expression HideHistoricCodeValuesExpression()
		{
			Expression historicExpr = new Expression();
			historicExpr.AppendInPredicate(
				"HISTORIC",
				"'F'",
				"'N'");

			Expression historicNull = new Expression();
			historicNull.AppendIsNullPredicate( "HISTORIC" );
			historicExpr.AppendORExpression(historicNull);

			Expression historicEmpty = new Expression();
			historicEmpty.AppendBasicPredicate(
				"HISTORIC",
				"=",
				"''");

			historicExpr.AppendORExpression(historicEmpty);

			return historicExpr;
		}


		/// <summary>
		/// Retrieves a CnCode by code-list list-name and code value
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strListName">The string specifying the name of the CodeListname to retrieve the code from.</param>
		/// <param name="strCodeValue">The code value.</param>
		/// <returns>A CnCode object instance, or null.</returns>
		public static CnCode GetCnCodeByListName(PersistenceSession session, string strListName, string strCodeValue)
		{
			// Uses the cached list, which never contains historic codes.
			CnCodeList list = GetCnCodeListByListName(session, strListName);
			if (list == null)
			{
				return null;
			}
			return list.GetCnCodeFromList(strCodeValue);
		}


		/// <summary>
		/// Retrieves a CnCode by CnCodeList field name and code value
		/// </summary>
		/// <param name="session">An instance of PersistenceSession.</param>
		/// <param name="strFieldName">The string specifying the field name that is associated with a CODELIST to retrieve the code from.</param>
		/// <param name="strCodeValue">The code value.</param>
		/// <returns>A CnCode object instance, or null.</returns>
		public static CnCode GetCnCodeByFieldName(PersistenceSession session, string strFieldName, string strCodeValue)
		{
			string listName = GetCnCodeListNameByFieldName(session, strFieldName);
			return GetCnCodeByListName( session, listName, strCodeValue );
		}


		/// <summary>
		/// Gets the CnCodeList instance from the object cache.
		/// </summary>
		/// <param name="strListName">The string unique identifier for the CnCodeList to be returned.</param>
		/// <returns>A CnCodeList instance from the application cache.</returns>
		private static CnCodeList getCachedCodeList(string strListName)
		{
			return (CnCodeList)m_CodeListCache.GetCachedObject(strListName);
		}


		/// <summary>
		/// Adds a CnCodeList instance to the object cache using a unique name as a key.
		/// </summary>
		/// <param name="strListName">The string unique identifier for the CnCodeList to be added.</param>
		/// <param name="codelist">An instance of the CnCodeList to be added to the context appliation cache.</param>
		private static void addCodeListToCache(string strListName, CnCodeList codelist)
		{
			m_CodeListCache.AddObjectToCache(strListName, codelist);
		}


		public static void RemoveCodeListFromCache(string strListName)
		{
			// Remove this codelist from cache so that it will be reloaded from the server next time it is requested.
			m_CodeListCache.RemoveObjectFromCache(strListName);
		}


		public static ArrayList GetWardList(PersistenceSession session)
		{
			// The log and rethrow keep the original stack trace through the bare throw.
			Log log = LogService.ProcessScopedLog;
			log.Info("Request made to WebMethod Get Ward List.");
			try
			{
				SelectStatement select = new SelectStatement();
				// The columns and table come from the class map, with no WHERE clause, so every
				// ward row is returned.
				select.LoadColumnAndTableListsFromClassMap(Persistence.ORMetadata.ORMetadataServer.GetClassToDbMap(typeof(CnWard)));
				return session.RetrieveObjectList(select, typeof(CnWard));
			}
			catch (Exception ex)
			{
				log.Error("An error occured during execution of the WebMethod GetWardList.", ex);
				throw;
			}
		}

		public static ArrayList GetParishList(PersistenceSession session)
		{
			Log log = LogService.ProcessScopedLog;
			log.Info("Request made to WebMethod Get Parish List.");
			try
			{
				SelectStatement select = new SelectStatement();
				// Same as GetWardList: every parish row from the class-mapped table.
				select.LoadColumnAndTableListsFromClassMap(Persistence.ORMetadata.ORMetadataServer.GetClassToDbMap(typeof(Parish)));
				return session.RetrieveObjectList(select, typeof(Parish));
			}
			catch (Exception ex)
			{
				log.Error("An error occured during execution of the WebMethod GetParishList.", ex);
				throw;
			}
		}


		#endregion
	}
	#endregion

	#region CnCode exception object
	/// <summary>
	/// Invalid Code Value Exception class.
	/// </summary>
	[global::System.Serializable]
	public class InvalidCnCodeValueException : UniformException
	{
		string m_strListName;
		string m_strCodeValue;
		string mCodeCategory;


		// constructors
		public InvalidCnCodeValueException()
		{
		}


		public InvalidCnCodeValueException(string strListName, string strCodeValue, string message) :
				base(message)
		{
			m_strListName = strListName;
			m_strCodeValue = strCodeValue;
		}

		public InvalidCnCodeValueException(string strListName, string strCodeValue, string codeCategory, string message) :
			base(message)
		{
			m_strListName = strListName;
			m_strCodeValue = strCodeValue;
			mCodeCategory = codeCategory;
		}

		public InvalidCnCodeValueException(string message) :
				base(message)
		{
		}


		public InvalidCnCodeValueException(string message, Exception inner) :
				base(message, inner)
		{
		}


		// serialization
		public InvalidCnCodeValueException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
				: base(info, context)
		{
			// These keys must match the names written in GetObjectData.
			m_strListName = info.GetString("ListName");
			m_strCodeValue = info.GetString("CodeValue");
			mCodeCategory = info.GetString("CodeCategory");
		}


		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("ListName", m_strListName, typeof(string));
			info.AddValue("CodeValue", m_strCodeValue, typeof(string));
			info.AddValue("CodeCategory", mCodeCategory, typeof(string));

			base.GetObjectData(info, context);
		}


		// accessors
		public string ListName
		{
			get { return m_strListName; }
		}

		public string CodeValue
		{
			get { return m_strCodeValue; }
		}

		public string CodeCategory
		{
			get { return mCodeCategory; }
		}

		// override message
		public override string Message
		{
			get 
			{
				// CodeCategory stays null for the constructors that do not take one, and then
				// prints as empty.
				string dataText = string.Format(" ListName: {0}, CodeValue: {1}, CodeCategory: {2}",
						ListName, CodeValue, CodeCategory); 
				return base.Message + dataText;
			}
		}
	}
	#endregion
}
