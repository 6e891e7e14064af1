using System;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// CnClassTypes contains static Type references for the central services package.
	/// </summary>
	public class CnClassTypes
	{
		/// <summary>
		/// Type values shared as read-only statics, so callers need not repeat typeof.
		/// </summary>
		public static readonly Type CnAddressCode = typeof(CnAddressCode);
		public static readonly Type CnAddressListName = typeof(CnAddressListName);
		public static readonly Type CnCodeListName = typeof(CnCodeListName);
	}
}
