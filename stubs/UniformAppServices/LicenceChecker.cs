// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): the licence check, which here always refuses.
using System;

namespace GALRENO.UniformAppServices.UniformLicensing
{
	/// <summary>No licence can be verified without the maker's licensing library, so every check refuses.</summary>
	public static class LicenceChecker
	{
		public static bool IsSiteLicenceValid(string siteID, string licenceString) { return false; }

		public static bool IsCheckStringValid(string siteID, string checkString, DateTime expiryDate) { return false; }

		public static int GetLicensedSeatCount(string siteID, string licenceString, bool flag) { return 0; }

		public static bool IsModuleLicenceValid(string siteID, string licenceString, string moduleCode, string moduleLevel) { return false; }
	}
}
