/*
 * Cuts a string to maxLength characters and appends the ellipsis, so the result can be longer than
 * maxLength. Null and empty strings pass through unchanged.
 */
namespace Selnotor.Shared.Core.Extensions
{
	public static class StringExtensions
	{
		public static string TruncateWithEllipsis(this string value, int maxLength, string ellipsis = "…")
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			if (value.Length > maxLength)
			{
				return value.Substring(0, maxLength) + ellipsis;
			}
			return value;
		}
	}
}
