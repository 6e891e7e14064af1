/*
 * Holds one diary entry as public fields, plus two write-only date properties that forward into
 * the entry and update date fields.
 */
using GALRENO.Persistence.Auditing;
using GALRENO.Persistence;

namespace GALRENO.CentralServices.CN
{
	public class CNDiaryItem:IHasRowLevelAuditing
	{
		public string KeyVal;
		/// <summary>
		/// Items with equal DiaryKey count as the same entry when stored rows are reconciled with
		/// newly built ones.
		/// </summary>
		public string DiaryKey;
		public string Occupier;
		public string Address;
		public string Address_Without_Breaks;
		public string Comments;
		public string CaseNo;
        public string CasSys;
		public string ModuleName;
		public string OfficerCode;
		public string OfficerName;
		public string Team;

		/// <summary>
		/// Setter only; the value lands in ItemUpdatedDate, which is what callers read.
		/// </summary>
		public NullableTypes.NullableDateTime UpdateDate 
		{
			set{this.ItemUpdatedDate = value;}
		}

		/// <summary>
		/// Setter only; forwards to ItemEntryDate.
		/// </summary>
		public NullableTypes.NullableDateTime CreateDate 
		{
			set{this.ItemEntryDate = value;}
		}

		public string CreatedBy;
		public string DiaryCategoryCode;
		public string DiaryCategoryText;
		public string Outstanding;
		public NullableTypes.NullableDateTime DiaryItemDate;
		public string DiaryItemTime;

		public NullableTypes.NullableDateTime ItemEntryDate;
		public NullableTypes.NullableDateTime ItemUpdatedDate;
		public string U_VERSION;
	}
}
