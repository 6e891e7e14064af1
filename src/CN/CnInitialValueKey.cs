using GALRENO.DataAccess;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Represent key in the Initial value set
	/// </summary>
    public class CnInitialValueKey
	{
        /// <summary>
        /// Plain field holder with no behaviour or validation.
        /// </summary>
        public string ValueList;
        public string Value;
		public string SetName;
        public string U_VERSION;
        
		public CnInitialValueKey()
		{
		}
	}
}
