/*
 * Reads per-module option flags from SCMODFLAG through a static cache shared by every caller in
 * the process, keyed by database ID, SUBSYS and flag ID. GetModuleFlag checks the cache first and
 * falls back to the database. It caches only rows that exist, so an absent flag is queried again
 * on every call. The Is... helpers reduce a flag to a boolean that is true only when
 * FlagOptionValue is exactly "T". RemoveModuleFlagFromCache drops an entry so the next read comes
 * from the database.
 */
using GALRENO.UniformAppServices;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;

namespace GALRENO.CentralServices.SC{
	public class ModuleFlag 
	{
		public string FlagOptionValue;
		public string SubSys;
		public string ModFlagID;
		public string FlagType;
		public string FlagValue;
		public string Description;
		public string U_VERSION;	
	}
	
	public class ModuleFlagManager
	{

		/// <summary>
		/// Static, so entries outlive any session and stay until removed.
		/// </summary>
		private static StaticCache m_modFlagCache = new StaticCache();
		
		
		private ModuleFlagManager()
		{}

		public static ModuleFlag GetModuleFlag ( PersistenceSession session , string strSubSys , string strModFlagID ) 
		{
			ModuleFlag moduleFlag = getCachedModuleFlag( session.DatabaseID , strSubSys , strModFlagID );
			
			if ( moduleFlag == null ) 
			{
				moduleFlag = GetModuleFlagFromDb ( session , strSubSys , strModFlagID );
				
				if ( moduleFlag != null ) 
				{
					addModuleFlagToCache ( session.DatabaseID , moduleFlag );
				}
			}
			return moduleFlag;
		}

		// Does not cache the result of the query.
		public static ModuleFlag GetModuleFlagFromDb ( PersistenceSession session , string strSubSys , string strModFlagID ) 
		{
			SelectStatement select = new SelectStatement ( "SELECT * FROM SCMODFLAG WHERE SUBSYS='" + SqlFormatter.EscapeApostrophes( strSubSys ) + "' AND MODFLAGID='" + SqlFormatter.EscapeApostrophes( strModFlagID ) + "'" );

			return (ModuleFlag) session.RetrieveObject ( select , typeof( ModuleFlag ) );
		}

		public static bool IsPropertyDatabaseLinkEnabled ( PersistenceSession session , string strSubSys ) 
		{
			bool bEnforced = ModuleFlagManager.IsModuleFlagEnforced ( session , strSubSys , "PRDB" );
			LogService.ProcessScopedLog.Debug ( "Property Database Link flag status for SUBSYS \"" + strSubSys + "\" is " + bEnforced + ".");
			return bEnforced;
		}
		
		public static bool IsModuleRefSyntaxEnforced( PersistenceSession session , string strSubSys ) 
		{
			bool bEnforced = ModuleFlagManager.IsModuleFlagEnforced ( session , strSubSys , "VKEY" );
			LogService.ProcessScopedLog.Debug ( "Refval Syntax flag status for SUBSYS \"" + strSubSys + "\" is " + bEnforced + ".");
			return bEnforced;
		}

		#region private methods

		private static ModuleFlag getCachedModuleFlag ( string strDatabaseID , string strSubSys , string strModFlagID ) 
		{
			return (ModuleFlag) m_modFlagCache.GetCachedObject ( makeModFlagKey ( strDatabaseID , strSubSys , strModFlagID ) );
		}

		private static void addModuleFlagToCache ( string strDatabaseID , ModuleFlag moduleFlag ) 
		{
			// Keyed by the SubSys and ModFlagID read from the row itself, not by the arguments of
			// the original request.
			m_modFlagCache.AddObjectToCache ( makeModFlagKey( strDatabaseID , moduleFlag.SubSys , moduleFlag.ModFlagID ) , moduleFlag );
		}

		public static void RemoveModuleFlagFromCache ( string strDatabaseID , string strSubSys , string strModFlagID )
		{
			m_modFlagCache.RemoveObjectFromCache( makeModFlagKey ( strDatabaseID , strSubSys , strModFlagID ) );
		}

		private static string makeModFlagKey ( string strDatabaseID , string strSubSys , string strModFlagID )
		{
			// Example: database ID "DB1", SUBSYS "PL" and flag "VKEY" give "DB1-PLVKEY"; the two
			// codes are joined with no separator between them.
			return strDatabaseID + "-" + strSubSys + strModFlagID;
		}

		private static bool IsModuleFlagEnforced ( PersistenceSession session , string strSubSys , string strModFlagID ) 
		{
            ModuleFlag moduleFlag = ModuleFlagManager.GetModuleFlag(session, strSubSys, strModFlagID);

			bool bEnforced = false;
			// A missing flag and any value other than "T", including null or lowercase "t", all
			// give false.
			if ( moduleFlag == null ) 
			{
				bEnforced = false;
			}
			else if ( moduleFlag.FlagOptionValue == "T" )
			{
				bEnforced = true;
			}
			else 
			{
				bEnforced = false;
			}
			return bEnforced;				
		}
		
		#endregion
	
		
	}
	
}
