using System;
using System.Reflection;
using System.Collections;
using GALRENO.Persistence;
using GALRENO.Persistence.ORMetadata;
using GALRENO.Persistence.QueryObjects;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{	
	/// <summary>
	/// Summary description for CnInitialValuesManager.
	/// </summary>
	public class CnInitialValuesManager
	{
		/// <summary>
		/// Used to get a the default values for a single instance of the specified object type. The result
		/// returned is populated with the values stored in the database.
		/// </summary>
		/// <param name="session">Provides access to the database server associated with the PersistenceSession</param>
		/// <param name="objectType">The .NET type of the business object data we wish to retrieve</param>
		/// <param name="strKeyValue">Primary table key</param>
		/// <param name="strSetName">Name assigned to the initial values within the database row</param>
		/// <param name="objInitialValues">Used to contain the initial values retrieved from the database</param>
		public static void GetInitialValues(PersistenceSession session, 
			System.Type objectType, string strKeyValue, string strSetName, ref object objInitialValues)
		{
			// The shape of the result depends on the repeat count. With more than one,
			// objInitialValues is replaced by an ArrayList of new instances and any object passed
			// in is dropped. With exactly one, the object passed in is filled in place, or created
			// if null. With no set or no repeats, objInitialValues is left untouched.
			if (objectType == null)
			{
				throw new ArgumentNullException("objectType");
			}
			
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}			
			
			if (StringUtils.StringIsNullOrEmpty(strKeyValue))
			{
				throw new ArgumentNullException("strKeyValue");
			}			
			
			// Get the object map for the mapped business class
			ClassToDbMap objectMap = ORMetadataServer.GetClassToDbMap(objectType);

			// Retrieve the default values set in the database for this class type
			MatchedValueSet mvsValues = InitialValuesGenerator.GetMatchedValueSet(session, strSetName, strKeyValue);
			
			if (mvsValues == null)
			{
				return;
			}
			
			if (mvsValues.RepeatCount <= 0)
			{
				// Nothing to process
				return;
			}
			
			if (mvsValues.RepeatCount > 1)
			{	// We have multiple results to process - add the objects to an array list and return it as objInitialValues
				ArrayList objInitialValueArray = new ArrayList(mvsValues.RepeatCount);

				for (int i = 0; i <= mvsValues.RepeatCount - 1; i++)
				{
					// Each repeat starts from null, so every list entry is a separate new
					// instance.
					object objSingleValue = null;

					// Populate the single instance
					GetInitialValues(i, objectMap, objectType, strSetName, mvsValues, ref objSingleValue);

					// Add it to the array list
					objInitialValueArray.Add(objSingleValue);
				}

				// Assign the result to the supplied object reference
				objInitialValues = objInitialValueArray;			
			}
			else
			{
				// Assign supplied reference
				GetInitialValues(0, objectMap, objectType, strSetName, mvsValues, ref objInitialValues);
			}
			
			
		}

		/// <summary>
		/// Populates the value of the supplied reference (objInitialValues) with the repeat index matched
		/// values matching the supplied set name.
		/// </summary>
		/// <param name="RepeatIndex">The repeat index to get the matched values from</param>
		/// <param name="objectMap">The map of type to database values (the business class for which were
		/// looking for initial values)</param>
		/// <param name="objectType">The type of the mapped class</param>
		/// <param name="strSetName">The name assigned to the set of initial values</param>
		/// <param name="values">Retrieved values</param>
		/// <param name="objInitialValues">Populated by this method and then returned</param>
		private static void GetInitialValues(int RepeatIndex, ClassToDbMap objectMap, System.Type objectType,
			string strSetName, MatchedValueSet values, ref object objInitialValues)
		{
			// A non-null reference is filled in place. A null one gets a new instance, which needs
			// a public parameterless constructor on objectType.
			if (objInitialValues == null)
			{
				// Create a new instance of the object using its type - typically this may be an array or instance
				// one class type
				objInitialValues = Activator.CreateInstance(objectType);
			}

			// Columns with no member mapped for this set name are skipped without error. Values
			// are handed over as strings.
			foreach (string colName in values.Set.Names)
			{
				string strDataValue = values.GetValue(RepeatIndex, colName);

				if (objectMap.MemberMapExists(colName, strSetName))
				{
					// Get the member, then the type
					MemberToColumnMap memberMap = objectMap.GetMemberMapByColumnName(colName, strSetName);
					string strMemberName = memberMap.MemberName;
					System.Reflection.MemberTypes memMemberType = memberMap.MemberType;

					// Update the field / property
					ReflectionUtils.SetNamedMemberValue(objInitialValues, 
						strMemberName, memMemberType, strDataValue);
				}	
			}
		}

		/// <summary>
		/// Used to obtain a single or multiple instance of default values for the specified object type and database table
		/// </summary>
		/// <param name="session">Provides access to the database server associated with the PersistenceSession</param>
		/// <param name="objectType">The .NET type of the mapped business class we wish to retrieve</param>
		/// <param name="strKeyValue">The primary table key to retrieve data for</param>
		/// <param name="strSetName">Name assigned to the initial values within the database row</param>
		/// <returns>The default values for the given table, primary key and set name</returns>
		public static object GetInitialValues(PersistenceSession session, 
			System.Type objectType, string strKeyValue, string strSetName)
		{
			// Returns null when there is no set or no repeats, an ArrayList for several repeats
			// and a single instance for one, so callers must check the type.
			if (objectType == null)
			{
				throw new ArgumentNullException("objectType");
			}
			
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}			

			if (StringUtils.StringIsNullOrEmpty(strKeyValue))
			{
				throw new ArgumentNullException("strKeyValue");
			}			

			// Get the object map for the mapped business class
            ClassToDbMap objectMap = ORMetadataServer.GetClassToDbMap(objectType);

			// Retrieve the default values set in the database for this class type
			MatchedValueSet mvsValues = InitialValuesGenerator.GetMatchedValueSet(session, strSetName, strKeyValue);
			
			if (mvsValues == null)
			{
				// No default values available
				return null;
			}
			
			if (mvsValues.RepeatCount <= 0)
			{
				// Nothing to process
				return null;
			}
			
			if (mvsValues.RepeatCount > 1)
			{	// We have multiple results to process - add the objects to an array list and return it as objInitialValues
				ArrayList objInitialValueArray = new ArrayList(mvsValues.RepeatCount);

				for (int i = 0; i <= mvsValues.RepeatCount - 1; i++)
				{
					// Populate the single instance
					object objSingleValue = GetInitialValues(i, objectMap, objectType, strSetName, mvsValues);

					// Add it to the array list
					objInitialValueArray.Add(objSingleValue);
				}

				// Return the results
				return objInitialValueArray;
			}
			else
			{
                return GetInitialValues(0, objectMap, objectType, strSetName, mvsValues);
			}
		}

        /// <summary>
        /// Used internally in CnInitialValuesManger. Used to create an object (of the supplied objectType)
        /// and then populate it with the supplied default values
        /// </summary>
        /// <param name="RepeatIndex">Indicates the repeat group index in the matched value results supplied
        /// (values parameter)</param>
        /// <param name="objectMap">Mapping information that specified how different types are moved between
        /// the database and business classes</param>
        /// <param name="objectType">The business class type to instansiate an populate with the matched
        /// data values</param>
        /// <param name="strSetName">The INITVAL set name the default values retrieved from the database
        /// came from</param>
        /// <param name="values">The default values retrieved from the database</param>
        /// <returns>An instance of the supplied business object type populated with the matched
        /// default values</returns>
		private static object GetInitialValues(int RepeatIndex, ClassToDbMap objectMap, System.Type objectType,
			string strSetName, MatchedValueSet values)
		{
			// Always create a new instance
			object objInitialValues = Activator.CreateInstance(objectType);

			// Unlike the ref overload, this always fills a new instance.
			foreach (string colName in values.Set.Names)
			{
				string strDataValue = values.GetValue(RepeatIndex, colName);

				if (objectMap.MemberMapExists(colName, strSetName))
				{
					// Get the member, then the type
					MemberToColumnMap memberMap = objectMap.GetMemberMapByColumnName(colName, strSetName);
					string strMemberName = memberMap.MemberName;
					System.Reflection.MemberTypes memMemberType = memberMap.MemberType;

					// Update the field / property
					ReflectionUtils.SetNamedMemberValue(objInitialValues, 
						strMemberName, memMemberType, strDataValue);
				}	
			}

			return objInitialValues;

		}		

	}
}
