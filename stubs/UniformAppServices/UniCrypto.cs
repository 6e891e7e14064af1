// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): UniCrypto, a keyed cipher over printable ASCII.
using System;
using System.Text;

namespace GALRENO.UniformAppServices.Cryptography
{
	public static class UniCrypto
	{
		private const int First = 32, Count = 95; // printable ASCII 32..126

		/// <summary>
		/// Shifts each character within printable ASCII by the key character at its position (the key
		/// repeats) plus the position itself. The output has the input's length; the same input and key
		/// always give the same output. Characters outside printable ASCII are folded into it first.
		/// </summary>
		public static string Encrypt(string input, string key)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			if (string.IsNullOrEmpty(key))
				throw new ArgumentException("An encryption key is required.", "key");
			StringBuilder output = new StringBuilder(input.Length);
			for (int i = 0; i < input.Length; i++)
			{
				int shift = (key[i % key.Length] + i) % Count;
				output.Append((char)(First + ((input[i] - First) % Count + Count + shift) % Count));
			}
			return output.ToString();
		}
	}
}
