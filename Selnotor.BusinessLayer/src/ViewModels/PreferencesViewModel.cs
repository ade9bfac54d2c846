/*
 * Provides the preferences menu: Initialize builds three menu items bound to logout, full sync and
 * about. Each command is created lazily on first access and reused after that. DebugCmd and
 * CrashCmd are exposed as well but are not in the menu list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.ViewModels
{
	public sealed class PreferencesViewModel : MvxViewModel
	{
		private readonly IMvxNavigationService navigationService;
		private readonly IPlatformTasksService platformTasksService;
		private readonly IUserService userService;
		private MvxAsyncCommand aboutCmd;
		private MvxAsyncCommand crashCmd;
		private MvxAsyncCommand debugCmd;
		private MvxAsyncCommand logoffCmd;
		private List<MenuItem> menuItems;
		private MvxAsyncCommand syncCmd;

		public PreferencesViewModel(IMvxNavigationService navigationService, IPlatformTasksService platformTasksService, IUserService userService)
		{
			this.navigationService = navigationService;
			this.userService = userService;
			this.platformTasksService = platformTasksService;
		}

		public List<MenuItem> MenuItems
		{
			get => menuItems;
			set
			{
				menuItems = value;
				RaisePropertyChanged(nameof(MenuItems));
			}
		}

		/// <summary>
		/// A null can-execute check keeps the command always enabled, and the false argument stops
		/// a second navigation from starting while one is still running.
		/// </summary>
		public ICommand DebugCmd => debugCmd = debugCmd ?? new MvxAsyncCommand(
			async () => await navigationService.Navigate<PreferencesDebugViewModel>(), null, false);

		/// <summary>
		/// Executing this command always throws NotSupportedException from inside the async
		/// command.
		/// </summary>
		public ICommand CrashCmd => crashCmd = crashCmd ?? new MvxAsyncCommand(() => throw new System.NotSupportedException());

		/// <summary>
		/// PerformFullSync runs on a thread-pool thread, so the command does not block its caller
		/// while syncing.
		/// </summary>
		public ICommand SyncCmd => syncCmd = syncCmd ?? new MvxAsyncCommand(async () => await Task.Run(() => platformTasksService.PerformFullSync()));

		public ICommand AboutCmd => aboutCmd = aboutCmd ?? new MvxAsyncCommand(
			async () => await navigationService.Navigate<AboutViewModel>(), null, false);

		/// <summary>
		/// Logout is awaited inside the async command, so the command stays busy until the user
		/// service finishes.
		/// </summary>
		public ICommand LogoffCmd => logoffCmd = logoffCmd ?? new MvxAsyncCommand(async () => await userService.Logout());

		public override async Task Initialize()
		{
			await base.Initialize();

			MenuItems = new List<MenuItem>
			{
				new MenuItem
				{
					// Every item's image URL is empty; the list is assigned as a whole, so the
					// MenuItems setter's notification refreshes the bound menu.
					Title="Preferences_Logout",
					SelectCommand = LogoffCmd,
					ImageUrl=""
				},

				new MenuItem
				{
					Title="Preferences_Sync",
					SelectCommand = SyncCmd,
					ImageUrl=""
				},

				new MenuItem
				{
					Title="Preferences_About",
					SelectCommand = AboutCmd,
					ImageUrl=""
				}
			};
		}

		public class MenuItem
		{
			public string ImageUrl { get; set; }
			public ICommand SelectCommand { get; set; }
			public string Title { get; set; }
		}
	}
}
