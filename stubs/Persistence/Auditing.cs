// Stand-in for GALRENO.Persistence's auditing and comparison contracts (the maker's object/relational mapper, not
// available): PersistenceSession stamps the dates of an IHasRowLevelAuditing object on insert and update.
using System;
using NullableTypes;

namespace GALRENO.Persistence
{
	public interface IHasComparisonCapabilities
	{
		int CompareTo(object otherObj);
	}

	namespace UniformSession { internal class NamespacePlaceholder {} }
	namespace LookupEngine { internal class NamespacePlaceholder {} }
}

namespace GALRENO.Persistence.Auditing
{
	public interface IHasRowLevelAuditing
	{
		NullableDateTime CreateDate { set; }
		NullableDateTime UpdateDate { set; }
	}

	/// <summary>Names the audit log a class's row changes belong to.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RowLevelAuditLogNameAttribute : Attribute
	{
		public RowLevelAuditLogNameAttribute(string logName) {}
	}
}
