// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): the 'T'/'F' and 'Y'/'N' flag column types.
using System;

namespace GALRENO.UniformAppServices
{
	public enum TrueFalseFieldValue { Null, True, False }

	public enum YesNoFieldValue { Null, Yes, No }

	/// <summary>A 'T'/'F' flag column; the default value is Null (database NULL).</summary>
	[Serializable]
	public struct TrueFalseCharField
	{
		public TrueFalseFieldValue Value;
	}

	/// <summary>A 'Y'/'N' flag column; the default value is Null (database NULL).</summary>
	[Serializable]
	public struct YesNoCharField
	{
		public YesNoFieldValue Value;
	}
}
