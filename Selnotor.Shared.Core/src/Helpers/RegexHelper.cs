using System.Text.RegularExpressions;

namespace Selnotor.Shared.Core.Helpers
{
	public static class RegexHelper
	{
		public static string ToOnlyLettersNumbersAndUnderline(string original, string replacement = "_")
		{
			if (string.IsNullOrEmpty(original))
			{
				return original;
			}

			// Anything that is not a word character becomes the replacement; \w already covers
			// digits and underscore, so "a-b c" gives "a_b_c".
			var regex = new Regex(@"[^\w\d]");
			return regex.Replace(original, replacement);
		}
		public static string HostNameFromUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return url;
			}

			var regex = new Regex(@"^(?:(?:ftp|https?):\/\/)?(?:[^@\/?#]+@)?([^\/?#:]*)[\/?#:]?");
			return regex.Split(url)[1];
		}
	}
}
