/*
 * Data holder linking a log KeyVal to a PropertyKeyVal; GenerateApplicationLog inserts it only
 * when both are non-null.
 */
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for ApplicationPropertyLink.
	/// </summary>
	public class ApplicationPropertyLink
	{
		public string KeyVal;
		public string Subsys;
		public string PropertyKeyVal;
		public string SysID;
		public TrueFalseCharField Historic;

		public ApplicationPropertyLink()
		{
		}
	}
}
