/*
 * Holds one note record as plain get/set properties over private fields: its own key, the owning
 * module's key and code, a summary, the note text and a priority. No validation or derived values
 * are involved, and U_VERSION is a bare public field.
 */
using GALRENO.Persistence;
using GALRENO.Persistence.ORMetadata;
using GALRENO.UniformAppServices;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// Summary description for CnNotes.
	/// </summary>
	public class CnNotes
	{
		private string mTechnicalKey;
		private string mModuleTechnicalKey;
		private string mModuleCode;
		private string mSummary;
		private string mNotes;
		private string mPriority;
		public string U_VERSION;
		
		public CnNotes()
		{
		}
		
		public string TechnicalKey
		{	
			get{ return mTechnicalKey; }
			set{ mTechnicalKey = value; }
		}
		
		public string ModuleTechnicalKey
		{	
			get{ return mModuleTechnicalKey; }
			set{ mModuleTechnicalKey = value; }
		}

		public string ModuleCode
		{	
			get{ return mModuleCode; }
			set{ mModuleCode = value; }
		}
		
		public string Summary
		{	
			get{ return mSummary; }
			set{ mSummary = value; }
		}

		public string Notes
		{	
			get{ return mNotes; }
			set{ mNotes = value; }
		}

		public string Priority
		{	
			get{ return mPriority; }
			set{ mPriority = value; }
		}
	}
}
