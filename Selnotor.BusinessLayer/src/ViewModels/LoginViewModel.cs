/*
 * Drives the login screen: Initialize prefills user name and domain from secure account storage,
 * the three text fields raise change notifications for binding, and LoginCmd runs Login. Login
 * blocks further taps and shows a progress dialog, then signs in through the user service and
 * moves to a platform-specific start screen. Only user name and domain are saved and restored as
 * state; the password is cleared after each attempt and on restore.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Selnotor.BusinessLayer.MvxAddons;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.ViewModels
{
	public sealed class LoginViewModel : StatefulViewModelBase<LoginViewModel.SavedState>
	{
		private readonly IPlatformDialogService dialogService;
		private readonly IPlatformInformationService informationService;
		private readonly IMvxNavigationService navigationService;
		private readonly ISecureAccountStorageService secureAccountStorageService;
		private readonly IPlatformTasksService tasksService;
		private readonly IUserService userService;
		private MvxAsyncCommand loginCmd;
		/// <summary>
		/// Read by LoginCmd's can-execute check; it is false until the command is first created and
		/// false again while Login is running.
		/// </summary>
		private bool loginCmdCanExecute;
		private string password;
		private string username;
		private string domain;

		public LoginViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService, IUserService userService, IPlatformTasksService tasksService, IPlatformInformationService informationService, ISecureAccountStorageService secureAccountStorageService, IPlatformDialogService dialogService)
			: base(logProvider)
		{
			this.navigationService = navigationService;
			this.userService = userService;
			this.tasksService = tasksService;
			this.informationService = informationService;
			this.secureAccountStorageService = secureAccountStorageService;
			this.dialogService = dialogService;
		}

		public string Username
		{
			get => username;
			set
			{
				username = value;
				RaisePropertyChanged(() => Username);
			}
		}

		public string Password
		{
			get => password;
			set
			{
				password = value;
				RaisePropertyChanged(() => Password);
			}
		}

		public string Domain
		{
			get => domain;
			set
			{
				domain = value;
				RaisePropertyChanged(() => Domain);
			}
		}

		public ICommand LoginCmd
		{
			get
			{
				// Created once, on first access; the third argument disallows concurrent
				// executions, and the flag is switched on at the same moment so the new command
				// starts enabled.
				if (loginCmd == null)
				{
					loginCmd = new MvxAsyncCommand(async () => await Login(), () => loginCmdCanExecute, false);
					loginCmdCanExecute = true;
				}

				return loginCmd;
			}
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			Username = secureAccountStorageService.Username;
			Domain = secureAccountStorageService.Domain;
		}

		protected override SavedState CreateState()
		{
			return new SavedState
			{
				Username = Username,
				Domain = Domain
			};
		}

		public override void ReloadState(SavedState savedState)
		{
			base.ReloadState(savedState);
			Username = savedState.Username;
			// The password is not part of SavedState, so a restored screen always starts with an
			// empty password field.
			Password = string.Empty;
			Domain = savedState.Domain;
		}

		private async Task Login()
		{
			// Disabling the command and raising CanExecuteChanged before any await keeps a second
			// tap from starting another login while this one is still running.
			loginCmdCanExecute = false;
			loginCmd.RaiseCanExecuteChanged();
			Action closeProgress = null;
			// The dialog service hands back its close action through the callback; if that never
			// happens, closeProgress stays null and the null-conditional call in finally skips it.
			dialogService.ShowProgressDialog("login_progress", (aProgress, aClose) => closeProgress = aClose);
			var toastService = MvvmCross.Mvx.IoCProvider.Resolve<IToastService>();

			try
			{
				await userService.Login(Username, Password, Domain);
				if (userService.LoggedIn)
				{
					toastService.Message(userService.LoggedInAuthenticated ? "login_success_server" : "login_success_client");
					// Only Android and iOS navigate; on any other OS a successful login shows the
					// toast and stays on this screen.
					switch (informationService.OS)
					{
						case PlatformOS.Android:
							await navigationService.Navigate<DrawerViewModel>();
							break;

						case PlatformOS.iOS:
							await navigationService.Navigate<CalendarViewModel>(Navigator.ClearBackStack);
							break;
					}
				}
				else
				{
					toastService.Message("login_failed");
				}
			}
			catch (Exception ex)
			{
				toastService.Message("login_failed");
				Log.LogError(ex.ToString(), ex);
			}
			finally
			{
				// Runs after success, failure and exception alike: the password is wiped, the
				// command is re-enabled and the keyboard is hidden before the short delay and the
				// closing of the progress dialog.
				Password = string.Empty;
				loginCmdCanExecute = true;
				loginCmd.RaiseCanExecuteChanged();
				tasksService.HideSoftKeyboard();
				await Task.Delay(TimeSpan.FromSeconds(0.2));
				closeProgress?.Invoke();
			}
		}

		public class SavedState
		{
			public string Username { get; set; }
			public string Domain { get; set; }
		}
	}
}
