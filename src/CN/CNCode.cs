using System;
using NullableTypes;

using GALRENO.Persistence.ORMetadata;
using GALRENO.UniformAppServices;
using GALRENO.Persistence;
using GALRENO.Persistence.Auditing;

namespace GALRENO.CentralServices.CN
{
	/// <summary>	
	/// Class CnCode.
	/// </summary>
	[GALRENO.Persistence.Auditing.RowLevelAuditLogName("CN")]
	public class CnCode : IHasRowLevelAuditing, IHasComparisonCapabilities
	{
		/// <summary>Field for primary key KeyVal.</summary>
		public string KeyVal;
		/// <summary>Field for primary key ListName.</summary>
		public string ListName;
		/// <summary>Field for primary key CodeValue.</summary>
		public string CodeValue;
		/// <summary>Field for CodeText attribute for CNCODE.</summary>
		public string CodeText;
		/// <summary>Field for Historic attribute for CNCODE.</summary>
		public YesNoCharField Historic;
		/// <summary>Field for SortSeq attribute for CNCODE.</summary>
		public NullableDecimal SortSeq;
		/// <summary>Field for CodeCat attribute for CNCODE.</summary>
		public string CodeCat;
		/// <summary>Field for ExtraText attribute for CNCODE.</summary>
		public string ExtraText;
		/// <summary>Field for CodeMapKey attribute for CNCODE.</summary>
		public string CodeMapKey;
		/// <summary>Field for UseWordProcessor attribute for CNCODE.</summary>
		public string UseWordProcessor;
		/// <summary>Field for UpdateDate attribute for CNCODE.</summary>
		public NullableDateTime UpdatedDate;
		/// <summary>Field for CreateDate attribute for CNCODE.</summary>
		public NullableDateTime CreatedDate;
		/// <summary>Field for Inserts attribute for CNCODE.</summary>
		public NullableDecimal Inserts;
		/// <summary>Field for U_VERSION attribute for CNCODE.</summary>
		public string U_VERSION;


		#region IHasComparisonCapabilities implementation
		/// <summary>
		/// Compares to another instance of CNCode to ensure that lists retrieved by the CN service are sorted correctly.
		/// </summary>
		/// <param name="otherObj">Another instance of CNCode.</param>
		/// <returns>A built in .NET comparison value that indicates the same, less than or greater than the other CNCode instance.</returns>
		public virtual int CompareTo(object otherObj)
		{
			// Throws InvalidCastException if compared with anything other than a CnCode.
			CnCode otherCode = (CnCode) otherObj;
			if (CodeText != null && otherCode.CodeText != null)
			{
				// Uses culture-sensitive string comparison on the display text. Lists therefore
				// sort by what users see, not by CodeValue.
				return this.CodeText.CompareTo(otherCode.CodeText);
			}
			// A null text sorts before any text, and two null texts compare as equal.
			return string.Compare(CodeText, otherCode.CodeText);
		}
		#endregion


		#region IHasRowLevelAuditing implementation

		/// <summary>
		/// Explicit implementations, so the audit layer can stamp the dates through the interface
		/// while the public fields keep their own names.
		/// </summary>
		NullableDateTime IHasRowLevelAuditing.CreateDate
		{
			set { CreatedDate = value; }
		}

		NullableDateTime IHasRowLevelAuditing.UpdateDate
		{
			set { UpdatedDate = value; }
		}

		#endregion

		
	}

	public class CnCodeMap
	{
		public String MapName;
		public String CodeValue;
		public String FieldName;
		public String MapValue;
		public string U_VERSION;
	}
}
