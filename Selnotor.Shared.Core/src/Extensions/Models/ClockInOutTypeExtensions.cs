using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.Shared.Core.Extensions.Models
{
	public static class ClockInOutTypeExtensions
	{
		public static bool IsBreak(this ClockInOutType type)
		{
			// This relies on the enum order: all break types sort at or after BreakOptional and all
			// productive types before it.
			return type >= ClockInOutType.BreakOptional;
		}

		public static bool IsBreakNonOptional(this ClockInOutType type)
		{
			return type >= ClockInOutType.Break;
		}

		public static bool IsProductive(this ClockInOutType type)
		{
			return type < ClockInOutType.BreakOptional;
		}

		public static bool IsOptional(this ClockInOutType type)
		{
			// Optional covers everything from BreakOptional up to, but not including,
			// the mandatory Break, so an optional break counts as well.
			return type >= ClockInOutType.BreakOptional && type < ClockInOutType.Break;
		}
	}
}
