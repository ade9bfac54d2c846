/*
 * Base for view models that save their state into a TStateModel and reload it from one, logging
 * each step.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.ViewModels;

namespace Selnotor.BusinessLayer.MvxAddons
{
	public abstract class StatefulViewModelBase<TStateModel> : MvxViewModel
	{
		protected readonly ILogger Log;

		protected StatefulViewModelBase(ILoggerFactory logProvider)
		{
			// The log category comes from TStateModel, while the messages name the concrete view
			// model type.
			Log = logProvider.CreateLogger<TStateModel>();
		}

		public virtual void ReloadState(TStateModel stateModel)
		{
			Log.LogInformation("Reloading VM ({0}) state.", GetType().Name);
		}

		public TStateModel SaveState()
		{
			Log.LogInformation("Saving VM ({0}) state.", GetType().Name);

			return CreateState();
		}

		protected abstract TStateModel CreateState();
	}
}
