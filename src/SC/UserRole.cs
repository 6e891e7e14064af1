/*
 * Pairs a user name with one role name from SCUSERROLE.
 */
namespace GALRENO.CentralServices.SC {
	public class UserRole {
		public string UserName;
		public string RoleName;
	}
}
