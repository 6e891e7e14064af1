/*
 * Current-session row in SCLOGIN: user, logon time, spatial flag and home module.
 */
using GALRENO.UniformAppServices;
using NullableTypes;


namespace GALRENO.CentralServices.SC {
	public class UserLoginRecord 
	{
		public string UserName;
		public NullableDateTime LogonDateTime;	
		public YesNoCharField Spatial;
		public string HomeModule;
	}
}
