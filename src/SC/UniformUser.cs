/*
 * Represents an SCUSER row with its child objects; LogonTime is set at login and compared with the
 * SCLOGIN record.
 */
using GALRENO.CentralServices.CN;
using GALRENO.UniformAppServices;
using NullableTypes;

namespace GALRENO.CentralServices.SC {
	public class UniformUser 
	{		
		public decimal UserNum;
		public string Name;
		public string Password;
		public string HomeModule;
		public string OfficerCode;
		public NullableDateTime LogonTime;
		public string U_VERSION;
		//Child objects

		public CnOfficer Officer;
		public TrueFalseCharField Spatial;
	}
}
