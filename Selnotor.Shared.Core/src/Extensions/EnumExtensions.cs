/*
 * Builds a lookup key from the enum's type name and value name, for example "DayOfWeek_Monday".
 */
using System;

namespace Selnotor.Shared.Core.Extensions
{
	public static class EnumExtensions
	{
		public static string GetTranslationKey(this Enum e)
		{
			return $"{e.GetType().Name}_{e}";
		}
	}
}
