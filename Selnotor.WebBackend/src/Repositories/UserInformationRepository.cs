using System.Threading.Tasks;
using MvvmCross;
using RestSharp;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;
using Selnotor.WebBackend.Services;
using Selnotor.WebBackend.Utils;

namespace Selnotor.WebBackend.Repositories
{
    /// <summary>
    /// Fetches details of the current user.
    /// </summary>
    internal sealed class UserInformationRepository : IUserInformationRepository
    {
        /// <summary>
        ///     Retrieve the <see cref="UserInformation" /> for the current user
        /// </summary>
        /// <returns>
        ///     A task which, upon being awaited, will complete and return the <see cref="UserInformation" />
        /// </returns>
        public async Task<UserInformation> Get()
        {
            var request = RequestHelper.CreateRequest("user", Method.GET);
            var communicationService = Mvx.IoCProvider.Resolve<ICommunicationService>();
            var result = await communicationService.Execute<UserInformation>(request, true);
            // OnServer is set only when the resolved service is the concrete CommunicationService;
            // with another implementation it is left as returned. A failed request returns null.
            if (result != null && communicationService is CommunicationService service)
            {
                result.OnServer = service.BackendRoot;
            }
            return result;
        }
    }
}
