using GALRENO.DataAccess;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Represents the Ward table.
	/// </summary>
	public class CnWard
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public CnWard()
		{

		}

		/// <summary>
		/// The key of the ward.
		/// </summary>
		public string WardCode;

		/// <summary>
		/// The name of the ward.
		/// </summary>
		public string WardName;

		/// <summary>
		/// Is the ward retired.
		/// </summary>
		public TrueFalseCharField Historic; 
	}
}
