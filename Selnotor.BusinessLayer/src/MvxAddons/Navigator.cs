/*
 * Marks MvvmCross navigation requests with a back-stack mode and reads that mark back. Callers
 * pass one of the two bundles as presentation values, and a presenter then asks the two checks,
 * which look up the same key and compare its value.
 */
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace Selnotor.BusinessLayer.MvxAddons
{
	public static class Navigator
	{
		/// <summary>
		/// Each read builds a new dictionary and bundle, so no two requests share one instance.
		/// </summary>
		public static IMvxBundle ClearBackStack => new MvxBundle(new Dictionary<string, string>() { { NavigationModeKey, NavigationModeClearStack } });

		public static IMvxBundle RemoveLastFromBackStack => new MvxBundle(new Dictionary<string, string>() { { NavigationModeKey, NavigationModeRemoveLast } });

		/// <summary>
		/// Returns false when the request has no presentation values or lacks the key; the value
		/// must match exactly, case included.
		/// </summary>
		public static bool IsClearBackStackSet(MvxViewModelRequest request)
		{
			return request.PresentationValues != null &&
			       request.PresentationValues.ContainsKey(NavigationModeKey) &&
			       (request.PresentationValues[NavigationModeKey] == NavigationModeClearStack);
		}

		public static bool IsRemoveLastFromBackStackSet(MvxViewModelRequest request)
		{
			return request.PresentationValues != null &&
				   request.PresentationValues.ContainsKey(NavigationModeKey) &&
			       (request.PresentationValues[NavigationModeKey] == NavigationModeRemoveLast);
		}


		const string NavigationModeKey = "NavigationMode";
		const string NavigationModeClearStack = "ClearStack";
		const string NavigationModeRemoveLast = "RemoveLast";
	}
}
