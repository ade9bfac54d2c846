/*
 * Contract for sending REST requests and getting back a deserialized object, no result, or the raw
 * response bytes.
 */
using System.Threading.Tasks;
using RestSharp;

namespace Selnotor.WebBackend
{
    public interface ICommunicationService
    {
        /// <summary>
        /// Every overload has an autoAuthenticate flag that defaults to true.
        /// </summary>
        Task<T> Execute<T>(IRestRequest request, bool autoAuthenticate = true);
        Task Execute(IRestRequest request, bool autoAuthenticate = true);
        Task<byte[]> ExecuteData(IRestRequest request, bool autoAuthenticate = true);
    }
}
