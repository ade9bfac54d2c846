/*
 * Uploads, replaces, downloads and deletes files on the backend's "file" resource through the
 * injected communication service. Store and Update both send a multipart POST to the same path and
 * differ only in whether the file information or just the id goes with the bytes. Retrieve returns
 * the raw bytes from file/{id}/data rather than a deserialized object.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using RestSharp;
using Selnotor.DataModels.Models;
using Selnotor.WebBackend.Utils;

namespace Selnotor.WebBackend.Repositories
{
    internal sealed class FileWebRepository : IFileWebRepository
    {
        private readonly ICommunicationService communicationService;

        public FileWebRepository(ICommunicationService communicationService)
        {
            this.communicationService = communicationService;
        }

        public async Task<FileInformation> Store(FileInformation fileInformation, byte[] data)
        {
            //save it
            var request = RequestHelper.CreateMultiPartRequest("file", Method.POST, fileInformation, data);
            return await communicationService.Execute<FileInformation>(request, true);
        }

        public async Task<FileInformation> Update(Guid id, byte[] data)
        {
            //save it
            var request = RequestHelper.CreateMultiPartRequest("file", Method.POST, id, data);
            return await communicationService.Execute<FileInformation>(request, true);
        }

        public async Task<byte[]> Retrieve(Guid id)
        {
            var request = RequestHelper.CreateRequest($"file/{id}/data", Method.GET);
            // ExecuteData returns the response body as bytes, the same call the report repository
            // uses.
            return await communicationService.ExecuteData(request, true);
        }

        public async Task Delete(Guid id)
        {
            var request = RequestHelper.CreateRequest($"file/{id}", Method.DELETE);
            await communicationService.Execute(request, true);
        }
    }
}
