/*
 * Loads a module's licence row from SCMLICENCE and keeps it in a process-wide static cache keyed
 * by database ID and module code. Unlike flag lookups, a missing licence is an error.
 * GetModuleLicence throws UniformException rather than returning null, so callers such as the
 * login seat check can use the result directly.
 */
using GALRENO.UniformAppServices.UniformLicensing;
using GALRENO.UniformAppServices;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.ORMetadata;
using GALRENO.Persistence;
using NullableTypes;

namespace GALRENO.CentralServices.SC
{
	public class ModuleLicence
	{
		public string ModuleCode;
		public string LicenceString;
		public NullableDateTime ExpiryDate;
		/// <summary>
		/// Nullable; the login seat check treats null or a value of -1 or less as no limit.
		/// </summary>
		public NullableDecimal NumberOfUsers;
		public string ModuleLevel;
		public string U_VERSION;
	}

	public class ModuleLicenceCache
	{

		private static StaticCache m_ModuleLicenceCache = new StaticCache();
		
		private ModuleLicenceCache(){}

		private static ModuleLicence getCachedModuleLicence ( string strDatabaseID , string strModuleCode ) 
		{
			return (ModuleLicence) m_ModuleLicenceCache.GetCachedObject ( makeKey ( strDatabaseID , strModuleCode ) );
		}
		
		private static void addModuleLicenceToCache ( string strDatabaseID , string strModuleCode , ModuleLicence moduleLicence ) 
		{
			m_ModuleLicenceCache.AddObjectToCache ( makeKey ( strDatabaseID , strModuleCode ) , moduleLicence );
		}
		
		public static void RemoveModuleLicenceFromCache ( string strDatabaseID , string strModuleCode ) 
		{
			m_ModuleLicenceCache.RemoveObjectFromCache ( makeKey ( strDatabaseID , strModuleCode ) );
		}
		
		private static string makeKey ( string strDatabaseID , string strModuleCode ) 
		{
			// Example: "DB1" and "PL" give "DB1-PL", so the same module code is cached separately
			// for each database.
			return strDatabaseID + "-" + strModuleCode;
		}

		public static ModuleLicence GetModuleLicence( string strModuleCode, PersistenceSession session )
		{
			ModuleLicence moduleLicence = getCachedModuleLicence ( session.DatabaseID , strModuleCode );

			if ( moduleLicence == null ) 
			{	
				// The module code is matched against the SUBSYS column.
				string strStatement = "SELECT * FROM SCMLICENCE WHERE SUBSYS = '" + SqlFormatter.EscapeApostrophes( strModuleCode ) + "'" ; 

				moduleLicence = (ModuleLicence) session.RetrieveObject ( strStatement , typeof( ModuleLicence ) );

				if ( moduleLicence != null ) 
				{
					addModuleLicenceToCache ( session.DatabaseID , strModuleCode , moduleLicence );
				}
				else
				{
					throw new UniformException( "No UNI-form module licence exists for the specified module code \"" + strModuleCode + "\"." );
				}
			}
			return moduleLicence;
		}
	}
}
