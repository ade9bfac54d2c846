/*
 * Checks the app's start-up wiring through the shared Host. The resolved mapper's configuration
 * must validate. The app start must show exactly one screen, chosen by whether a login was saved
 * to the account beforehand.
 */
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MvvmCross.ViewModels;
using Selnotor.BusinessLayer.ViewModels;
using Xunit;

namespace Selnotor.Tests.BusinessLayer
{
    public sealed class AppStartTests : AppTest
    {
        [Fact]
        public void OneMapperHoldsEveryMapOfTheAppAndItsModules()
            => Host.Resolve<IMapper>().ConfigurationProvider.AssertConfigurationIsValid();

        [Theory]
        [InlineData(false, typeof(LoginViewModel))]
        [InlineData(true, typeof(DrawerViewModel))]
        public async Task FirstScreenIsTheLoginUnlessALoginIsStored(bool stored, System.Type firstScreen)
        {
            if (stored)
            {
                // A saved token with the host's username and domain gives the app a stored login
                // to restore at start.
                Host.Account.Save("token", AppHost.Username, AppHost.Domain);
            }

            await Host.Resolve<IMvxAppStart>().StartAsync();

            Assert.Equal(firstScreen, Host.Views.Shown.Single().ViewModelType);
        }
    }
}
