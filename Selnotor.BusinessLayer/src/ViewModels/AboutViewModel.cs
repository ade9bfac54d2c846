/*
 * Backs the about screen with the application version. Initialize awaits the base initialization
 * and then copies ApplicationVersion from the platform information service into Version, which
 * stays null until then. Version has a private setter, so views can only read it.
 */
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Selnotor.DataModels.Services;


namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class AboutViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService navigationService;
        private readonly IPlatformInformationService platformInformationService;

        public AboutViewModel(
            IMvxNavigationService navigationService,
            IPlatformInformationService platformInformationService)
        {
            this.navigationService = navigationService;
            this.platformInformationService = platformInformationService;
        }

        public string Version { get; private set; }

        public override async Task Initialize()
        {
            await base.Initialize();
            Version = platformInformationService.ApplicationVersion;
        }
    }
}
