/*
 * Static queries on a given session against SCUSER, SCLOGIN and SCUSERROLE. They cover users by
 * name or number with child objects, role lists, and the login counts used by the licence seat
 * checks.
 */
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.SC
{
	public class UserHelper
	{
		private UserHelper()
		{}
		
		public static UniformUser GetUserByName( string strUserName , PersistenceSession session)
		{
			// Exact USERNAME match, unlike the case-insensitive SCLOGIN lookups in the login code.
			string strStatement = "SELECT * FROM SCUSER WHERE USERNAME='" + SqlFormatter.EscapeApostrophes( strUserName ) + "'";

            return (UniformUser)session.RetrieveObjectWithChildren(strStatement, typeof(UniformUser));
		}

		public static UniformUser GetUserByUserNum( int iUserNum , PersistenceSession session)
		{
			string strStatement = "SELECT * FROM SCUSER WHERE USERNUM=" + iUserNum;

			return (UniformUser)session.RetrieveObjectWithChildren( strStatement , typeof( UniformUser ) );
		}

		public static int GetLoggedInModuleUserCount( string strModuleCode , PersistenceSession session ) 
		{
			string strStatement = "SELECT COUNT(*) AS COUNT FROM SCLOGIN WHERE HOMEMODULE = '" + SqlFormatter.EscapeApostrophes( strModuleCode ) + "'";
			return session.SelectCount ( strStatement );
		}

		public static int GetTotalLoggedInUserCount( PersistenceSession session ) 
		{
			// Every SCLOGIN row counts as one logged-in user, so rows that no logout has deleted
			// still take up seats.
			string strStatement = "SELECT COUNT(*) AS COUNT FROM SCLOGIN";
			return session.SelectCount ( strStatement );
		}

		public static UserRole[] GetUserRoles( UniformUser user , PersistenceSession session ) 
		{			
			string strStatement = "SELECT * FROM SCUSERROLE WHERE USERNAME='" + 
				SqlFormatter.EscapeApostrophes( user.Name ) + "'";

			return (UserRole[]) session.RetrieveObjectList( strStatement , typeof( UserRole ) ).ToArray( typeof( UserRole ) );
		}		
	}
}
