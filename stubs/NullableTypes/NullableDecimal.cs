// Stand-in for the NullableTypes library (third-party, not served by any registry): NullableDecimal.
using System;

namespace NullableTypes
{
	/// <summary>
	/// A decimal that can be Null; the default value is Null. Operators follow decimal? (lifted):
	/// arithmetic with a Null operand gives Null, Null equals only Null, ordering with Null is false.
	/// </summary>
	[Serializable]
	public struct NullableDecimal
	{
		public static readonly NullableDecimal Null = new NullableDecimal();

		private readonly decimal? mValue;

		public NullableDecimal(decimal value) { mValue = value; }
		private NullableDecimal(decimal? value) { mValue = value; }

		public bool IsNull { get { return !mValue.HasValue; } }

		public decimal Value { get { return mValue ?? throw new InvalidOperationException("The NullableDecimal is Null."); } }

		public static implicit operator NullableDecimal(decimal value) { return new NullableDecimal(value); }
		public static explicit operator int(NullableDecimal x) { return (int)x.Value; }

		public static NullableDecimal operator +(NullableDecimal x, NullableDecimal y) { return new NullableDecimal(x.mValue + y.mValue); }
		public static NullableDecimal operator -(NullableDecimal x, NullableDecimal y) { return new NullableDecimal(x.mValue - y.mValue); }
		public static NullableDecimal operator *(NullableDecimal x, NullableDecimal y) { return new NullableDecimal(x.mValue * y.mValue); }
		public static NullableDecimal operator /(NullableDecimal x, NullableDecimal y) { return new NullableDecimal(x.mValue / y.mValue); }
		public static bool operator ==(NullableDecimal x, NullableDecimal y) { return x.mValue == y.mValue; }
		public static bool operator !=(NullableDecimal x, NullableDecimal y) { return x.mValue != y.mValue; }
		public static bool operator >=(NullableDecimal x, NullableDecimal y) { return x.mValue >= y.mValue; }
		public static bool operator <=(NullableDecimal x, NullableDecimal y) { return x.mValue <= y.mValue; }

		public override bool Equals(object obj) { return obj is NullableDecimal && this == (NullableDecimal)obj; }
		public override int GetHashCode() { return mValue.GetHashCode(); }
		public override string ToString() { return mValue.HasValue ? mValue.Value.ToString() : "Null"; }
	}
}
