/*
 * Holds one parish row: its code and name, the clerk's name parts, address and phone, and a
 * Historic flag kept as a plain string.
 */
namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Represents the Parish table in UNI.
	/// </summary>
	public class Parish
	{
		public Parish()
		{
		}

		public string ParishCode;
		public string ParishName;
		public string U_VERSION;
		public string ParishClerkFullName;
		public string ParishClerkTitle;
		public string ParishClerkForename;
		public string ParishClerkSurname;
		public string ParishClerkAddress;
		public string ParishClerkPhone;
		public string Historic;
	}
}
