using GALRENO.DataAccess;
using GALRENO.UniformAppServices;
using NullableTypes;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Correspondence class which represents the CnCorresponndence table
	/// </summary>
	public class Correspondence
	{
		/// <summary>
		/// CorrespondenceManager limits KeyValue and ModuleKeyValue to 13 characters and ModuleCode
		/// to 2, and fills in KeyValue when it is empty.
		/// </summary>
		public string KeyValue;
		public string ModuleCode;
		public string ModuleKeyValue;
		public string Subject;
		public string DocumentFile;
		public double FileSize;
		public string LetterReference;
		public string Officer;
		public NullableDateTime DateReceived;
		public string U_VERSION;

		/// <summary>
		/// Constructor for this class
		/// </summary>
		public Correspondence()
		{
		}
	}
}
