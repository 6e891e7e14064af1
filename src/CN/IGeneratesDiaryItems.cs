using System.Collections;

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// This interface defines the methods and properties that enable an
	/// object to create new Diary Items.
	/// </summary>
	public interface IGeneratesDiaryItems
	{
		/// <summary>
		/// In order to populate the new diary item created, 
		/// a case number needs to be supplied
		/// </summary>
		string CaseNo{get;}

		/// <summary>
		/// Generate new CNDiaryItems for enterprise processing instructions
		/// </summary>
		CNDiaryItem[] BuildNewDiaryRecords();

		/// <summary>
		/// Return a hashtable of pkeys and descriptions for use in setting 
		/// a new diary's assignee
		/// </summary>
		Hashtable GetAssignableDiaryPKeys();
	}
}
