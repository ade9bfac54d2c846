/*
 * Contract for fetching the current user's information as one asynchronous call.
 */
using System.Threading.Tasks;
using Selnotor.DataModels.Models;

namespace Selnotor.WebBackend
{
    public interface IUserInformationRepository
    {
        Task<UserInformation> Get();
    }
}
