using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.Shared.Core.Extensions.Models
{
	public static class ClockInOutTypeExtensions
	{
		public static bool IsBreak(this ClockInOutType type)
		{
			// This relies on the enum order: all break types sort at or after Break and all
			// productive types before it.
			return type >= ClockInOutType.Break;
		}

		public static bool IsBreakNonOptional(this ClockInOutType type)
		{
			return type >= ClockInOutType.BreakNonOptional;
		}

		public static bool IsProductive(this ClockInOutType type)
		{
			return type < ClockInOutType.Break;
		}

		public static bool IsOptional(this ClockInOutType type)
		{
			// Optional covers everything from ProductiveOptional up to, but not including,
			// BreakNonOptional, so an optional break counts as well.
			return type >= ClockInOutType.ProductiveOptional && type < ClockInOutType.BreakNonOptional;
		}
	}
}
