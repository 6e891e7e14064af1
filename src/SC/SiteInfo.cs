/*
 * Loads the site record from SCSITEINFO together with its SCSITEPREF preferences and caches the
 * pair per database ID in a static cache. A database with no site row throws. One with no
 * preferences row gets a default SitePreferences object and an info log entry.
 */
using GALRENO.UniformAppServices;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence;
using NullableTypes;

namespace GALRENO.CentralServices.SC {
	public class SiteInfo
	{
		public string SiteID;
		public string SiteName;
		public string LicenceString;
		public string CheckString;
		public NullableDateTime ExpiryDate;
		public NullableDecimal NumberOfUsers;
		public string U_VERSION;
		/// <summary>
		/// Attached by GetCurrentContextSiteInfo after the SCSITEINFO read.
		/// </summary>
		public SitePreferences SitePreferences;
	}
	
	public class SiteInfoCache 
	{
		
		private static StaticCache m_SiteInfoCache = new StaticCache();

		private SiteInfoCache()
		{}

		private static SiteInfo getCachedSiteInfo ( string strDatabaseID ) 
		{
			return (SiteInfo) m_SiteInfoCache.GetCachedObject ( strDatabaseID );
		}

		private static void addSiteInfoToCache ( string strDatabaseID , SiteInfo info ) 
		{
			m_SiteInfoCache.AddObjectToCache ( strDatabaseID , info );
		}
		
		/// <summary>
		/// Dropping the entry makes the next call reread both tables.
		/// </summary>
		public static void RemoveSiteInfoFromCache ( string strDatabaseID ) 
		{
			m_SiteInfoCache.RemoveObjectFromCache ( strDatabaseID );
		}
	
		public static SiteInfo GetCurrentContextSiteInfo( PersistenceSession session )
		{
			SiteInfo siteInfo = getCachedSiteInfo ( session.DatabaseID );

			if ( siteInfo == null )
			{	
				SelectStatement select = new SelectStatement ( "SELECT * FROM SCSITEINFO");
				siteInfo = (SiteInfo) session.RetrieveObject ( select , typeof( SiteInfo ) );

				if ( siteInfo != null ) 
				{		
					// Preferences are looked up by the SiteID just read.
					select = new SelectStatement ( "SELECT * FROM SCSITEPREF WHERE SITEID='" + 	siteInfo.SiteID + "'" );
					SitePreferences sitePreferences = (SitePreferences) session.RetrieveObject  ( select , typeof( SitePreferences ) );
					if ( sitePreferences == null ) 
					{
						LogService.ProcessScopedLog.Info("The SCSITEPREF table does not contain a row for SiteID " + siteInfo.SiteID + ".");
						sitePreferences = new SitePreferences();						
					}
                    siteInfo.SitePreferences = sitePreferences;
					// Cached only after preferences are attached, so entries cached here always
					// carry a non-null SitePreferences.
					addSiteInfoToCache ( session.DatabaseID , siteInfo );
				}
				else
				{
					throw new UniformException ( "No Site Information is stored in this database." );
				}
			}
			return siteInfo;
		}
				
	}
}
