// Stand-in for GALRENO.Persistence.ORMetadata.ValueMapper (the maker's object/relational mapper, not available):
// turns member values into database values and SQL literals.
using System;
using System.Globalization;
using GALRENO.UniformAppServices;

namespace GALRENO.Persistence.ORMetadata
{
	public sealed class ValueMapper
	{
		private ValueMapper() {}

		/// <summary>Quotes an input value as SQL text; a DateTime value arrives as DateTime.ToString() of the current culture.</summary>
		public static string SqlFormatInputValueForSelect(string value, SqlDataType dataType)
		{
			if (value == null)
				return "NULL";
			if (dataType == SqlDataType.DateTime)
				return DateLiteral(DateTime.Parse(value, CultureInfo.CurrentCulture));
			return "'" + SqlFormatter.EscapeApostrophes(value) + "'";
		}

		public static string[] SqlFormatInputValueForSelect(string[] values, SqlDataType dataType)
		{
			return Array.ConvertAll(values, v => SqlFormatInputValueForSelect(v, dataType));
		}

		/// <summary>The mapped member's value of the object as an SQL literal.</summary>
		public static string ObjectValueToSqlFormattedString(object obj, MemberToColumnMap memberMap)
		{
			object value = ToDbValue(ReflectionUtils.GetNamedMemberValue(obj, memberMap.MemberName, memberMap.MemberType));
			if (value == DBNull.Value)
				return "NULL";
			if (value is DateTime)
				return DateLiteral((DateTime)value);
			if (value is string)
				return "'" + SqlFormatter.EscapeApostrophes((string)value) + "'";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>A plain value as the NullableTypes type of a member.</summary>
		public static object CastToNullableType(object value, Type nullableType)
		{
			return ReflectionUtils.convertTo(value, nullableType);
		}

		/// <summary>A member value as the value stored in its column.</summary>
		internal static object ToDbValue(object value)
		{
			value = ReflectionUtils.unwrap(value);
			if (value is char)
				return value.ToString();
			if (value is Enum)
				return Convert.ToInt32(value);
			return value ?? DBNull.Value;
		}

		private static string DateLiteral(DateTime value)
		{
			return "TIMESTAMP '" + value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
		}
	}
}
