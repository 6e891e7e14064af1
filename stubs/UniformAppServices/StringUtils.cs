// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): StringUtils.
namespace GALRENO.UniformAppServices
{
	public static class StringUtils
	{
		public static bool StringIsNullOrEmpty(string value)
		{
			return value == null || value.Length == 0;
		}

		/// <summary>Returns the text cut to at most maxLength characters (null stays null).</summary>
		public static string ForceStringLength(string value, int maxLength)
		{
			return value != null && value.Length > maxLength ? value.Substring(0, maxLength) : value;
		}

		/// <summary>Returns the text with every '\0' turned into a space (null stays null).</summary>
		public static string TRXToASCII(string value)
		{
			return value == null ? null : value.Replace('\0', ' ');
		}
	}
}
