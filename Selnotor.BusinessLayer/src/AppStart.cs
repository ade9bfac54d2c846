/*
 * Chooses the first screen when the app starts. MvvmCross constructs it with the user and platform
 * services, and the navigation override calls TryLogin once. On success it goes to the platform's
 * main screen, otherwise to LoginViewModel. Android's main screen is DrawerViewModel, while iOS
 * and every other platform get CalendarViewModel.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer
{
    public sealed class AppStart : MvxAppStart
    {
        private readonly IUserService userService;
        private readonly IPlatformInformationService informationService;

        public AppStart(
            IUserService userService,
            IPlatformInformationService informationService,
            IMvxApplication app,
            IMvxNavigationService mvxNavigationService)
            : base(app, mvxNavigationService)
        {
            this.userService = userService;
            this.informationService = informationService;
        }

        /// <summary>
        /// Returns the task of the chosen navigation, so the app start completes with it. The hint
        /// is not used.
        /// </summary>
        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            switch (informationService.OS)
            {
                case PlatformOS.Android:
                    if(userService.TryLogin())
                    {
                        return NavigationService.Navigate<DrawerViewModel>();
                    } else
                    {
                        return NavigationService.Navigate<LoginViewModel>();
                    }
                    
                case PlatformOS.iOS:
                    if(userService.TryLogin())
                    {
                        return NavigationService.Navigate<CalendarViewModel>();
                    }
                    else
                    {
                        return NavigationService.Navigate<LoginViewModel>();
                    }
                    
                // Windows and any other platform value get the same routing as iOS.
                default:
                    if(userService.TryLogin())
                    {
                        return NavigationService.Navigate<CalendarViewModel>();
                    }
                    else
                    {
                        return NavigationService.Navigate<LoginViewModel>();
                    }                   
            }
        }
    }
}
