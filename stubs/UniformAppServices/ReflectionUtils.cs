// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): ReflectionUtils, member access with value conversion.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using NullableTypes;

namespace GALRENO.UniformAppServices
{
	public static class ReflectionUtils
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The raw value of the named field or property (public or not).</summary>
		public static object GetNamedMemberValue(object obj, string name, MemberTypes memberType)
		{
			MemberInfo member = findMember(obj, name, memberType);
			return member is FieldInfo ? ((FieldInfo)member).GetValue(obj) : ((PropertyInfo)member).GetValue(obj, null);
		}

		/// <summary>Sets the named field or property (public or not), converting value to the member's type.</summary>
		public static void SetNamedMemberValue(object obj, string name, MemberTypes memberType, object value)
		{
			MemberInfo member = findMember(obj, name, memberType);
			FieldInfo field = member as FieldInfo;
			if (field != null)
				field.SetValue(obj, convertTo(value, field.FieldType));
			else
				((PropertyInfo)member).SetValue(obj, convertTo(value, ((PropertyInfo)member).PropertyType), null);
		}

		/// <summary>The plain value (or null) that a NullableTypes or flag value stands for; the column text 'T'/'F', 'Y'/'N' for a flag.</summary>
		internal static object unwrap(object value)
		{
			if (value is NullableDecimal)
				return ((NullableDecimal)value).IsNull ? null : (object)((NullableDecimal)value).Value;
			if (value is NullableDateTime)
				return ((NullableDateTime)value).IsNull ? null : (object)((NullableDateTime)value).Value;
			if (value is TrueFalseCharField)
				return flagText(((TrueFalseCharField)value).Value == TrueFalseFieldValue.True, ((TrueFalseCharField)value).Value == TrueFalseFieldValue.False, "T", "F");
			if (value is YesNoCharField)
				return flagText(((YesNoCharField)value).Value == YesNoFieldValue.Yes, ((YesNoCharField)value).Value == YesNoFieldValue.No, "Y", "N");
			return value;
		}

		private static MemberInfo findMember(object obj, string name, MemberTypes memberType)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
			if (memberType != MemberTypes.Field && memberType != MemberTypes.Property)
				throw new ArgumentException("Only fields and properties are supported, not " + memberType + ".", "memberType");
			// Walks the base classes too, since private members of a base class are not inherited.
			for (Type type = obj.GetType(); type != null; type = type.BaseType)
			{
				MemberInfo member = memberType == MemberTypes.Field ? (MemberInfo)type.GetField(name, Members) : type.GetProperty(name, Members);
				if (member != null)
					return member;
			}
			throw new MissingMemberException(obj.GetType().FullName, name);
		}

		/// <summary>
		/// Converts a database or text value to type. Null, DBNull and (for all but string and char)
		/// blank text give the type's null or default. The NullableTypes and flag types are unwrapped
		/// first; text is parsed with the current culture, then the invariant one.
		/// </summary>
		internal static object convertTo(object value, Type type)
		{
			if (value != null && type.IsInstanceOfType(value))
				return value;
			value = unwrap(value);
			if (value != null && type.IsInstanceOfType(value))
				return value;

			string text = value as string;
			if (value == null || value is DBNull || (text != null && text.Trim().Length == 0 && type != typeof(string) && type != typeof(char)))
				return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
			type = Nullable.GetUnderlyingType(type) ?? type;

			if (type == typeof(string))
				return value is byte[] ? Encoding.UTF8.GetString((byte[])value) : Convert.ToString(value, CultureInfo.CurrentCulture);
			if (type == typeof(NullableDecimal))
				return (NullableDecimal)(decimal)convertTo(value, typeof(decimal));
			if (type == typeof(NullableDateTime))
				return (NullableDateTime)(DateTime)convertTo(value, typeof(DateTime));
			if (type == typeof(TrueFalseCharField))
				return new TrueFalseCharField { Value = toBool(value) ? TrueFalseFieldValue.True : TrueFalseFieldValue.False };
			if (type == typeof(YesNoCharField))
				return new YesNoCharField { Value = toBool(value) ? YesNoFieldValue.Yes : YesNoFieldValue.No };
			if (type == typeof(bool))
				return toBool(value);
			if (type == typeof(char) && text != null)
				return text.Length > 0 ? text[0] : '\0';
			if (type == typeof(byte[]) && text != null)
				return Encoding.UTF8.GetBytes(text);
			if (type.IsEnum)
				return text != null ? Enum.Parse(type, text.Trim(), true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (text != null)
				value = type == typeof(DateTime) ? parseDateTime(text)
					: type == typeof(double) || type == typeof(float) ? (object)parseDouble(text)
					: parseDecimal(text);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		private static string flagText(bool isTrue, bool isFalse, string trueText, string falseText)
		{
			return isTrue ? trueText : isFalse ? falseText : null;
		}

		private static bool toBool(object value)
		{
			if (!(value is string) && !(value is char))
				return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
			switch (value.ToString().Trim().ToUpperInvariant())
			{
				case "T": case "Y": case "TRUE": case "1": return true;
				case "F": case "N": case "FALSE": case "0": return false;
			}
			throw new FormatException("\"" + value + "\" is not a flag value (T/F, Y/N, True/False, 1/0).");
		}

		private static decimal parseDecimal(string text)
		{
			decimal result;
			return decimal.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result) ? result
				: decimal.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
		}

		private static double parseDouble(string text)
		{
			double result;
			return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result) ? result
				: double.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
		}

		private static DateTime parseDateTime(string text)
		{
			DateTime result;
			return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out result) ? result
				: DateTime.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
