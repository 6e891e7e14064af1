// Stand-in for the NullableTypes library (third-party, not served by any registry): NullableDateTime.
using System;

namespace NullableTypes
{
	/// <summary>A DateTime that can be Null; the default value is Null.</summary>
	[Serializable]
	public struct NullableDateTime
	{
		public static readonly NullableDateTime Null = new NullableDateTime();

		private readonly DateTime? mValue;

		public NullableDateTime(DateTime value) { mValue = value; }

		public bool IsNull { get { return !mValue.HasValue; } }

		public DateTime Value { get { return mValue ?? throw new InvalidOperationException("The NullableDateTime is Null."); } }

		public static implicit operator NullableDateTime(DateTime value) { return new NullableDateTime(value); }

		public override string ToString() { return mValue.HasValue ? mValue.Value.ToString() : "Null"; }
	}
}
