/*
 * Fetches, saves and deletes amendments on the backend's "amendments" resource, converting between
 * web messages and local models with the injected mapper. Reads are a single GET. Saves are split
 * by status into accept and reject batches, each posted to its own sub-resource. Deletes send the
 * ids. Each call returns only what the server sends back, or an empty array when the response or
 * its data is null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using RestSharp;
using Selnotor.Shared.Contracts.API;
using Selnotor.Shared.Contracts.API.Messages;
using Selnotor.DataModels;
using Selnotor.WebBackend.Utils;
using Amendment = Selnotor.DataModels.Models.Amendment;

namespace Selnotor.WebBackend.Repositories
{
    internal sealed class AmendmentsWebRepository : IWebRepository<Amendment>
    {
        #region Fields

        private readonly ICommunicationService communicationService;
        private readonly ILogger<AmendmentsWebRepository> log;
        private readonly IMapper mapper;

        #endregion

        public AmendmentsWebRepository(ICommunicationService communicationService, ILoggerFactory logProvider, IMapper mapper)
        {
            log = logProvider.CreateLogger<AmendmentsWebRepository>();
            this.communicationService = communicationService;
            this.mapper = mapper;
        }

        public string RequestResource => "amendments";

        public async Task<Amendment[]> RequestData()
        {
            var request = RequestHelper.CreateRequest(RequestResource, Method.GET);

            var result = await communicationService.Execute<ResponseList<Selnotor.Shared.Contracts.API.Messages.Amendment>>(request, true);

            if (result?.Data != null)
            {
                return mapper.Map<System.Collections.Generic.List<Amendment>>(result.Data).ToArray();
            }
            return new Amendment[0];
        }

        public async Task<Amendment[]> SaveData(System.Collections.Generic.IEnumerable<Amendment> data)
        {
            // Status is read from the web message form, so the mapping runs first. Only Accepted
            // and Rejected amendments are sent.
            var storeData = mapper.Map<System.Collections.Generic.List<Selnotor.Shared.Contracts.API.Messages.Amendment>>(data);

            var savedData = new System.Collections.Generic.List<Amendment>();

            var acceptData = new System.Collections.Generic.List<AmendmentAccepted>(storeData.Count);
            var rejectDataList = new System.Collections.Generic.List<AmendmentRejected>(storeData.Count);
            foreach (var amendment in storeData)
            {
                if (amendment.Status == AmendmentStatus.Accepted)
                {
                    acceptData.Add(new AmendmentAccepted { Id = amendment.Id });
                }
                else if (amendment.Status == AmendmentStatus.Rejected)
                {
                    // A rejection carries only the last entry of Messages, and Last throws if that
                    // list is empty.
                    rejectDataList.Add(new AmendmentRejected { Id = amendment.Id, Message = amendment.Messages.Last() });
                }
                else
                {
                    // Any other status is logged and skipped, so that amendment also never appears
                    // in the returned array.
                    log.LogWarning("Modified amendment '{0}' has wrong status of '{1}'. Will not be saved to server.", amendment.Id, amendment.Status);
                }
            }

            if (acceptData.Count > 0)
            {
                // Accepted ids go in one POST wrapped in a ResponseList, and this call is awaited
                // before the reject batch is sent.
                var acceptRequest = RequestHelper.CreateRequest($"{RequestResource}/accept", Method.POST, new ResponseList<AmendmentAccepted>(acceptData));
                var acceptResult = await communicationService.Execute<ResponseList<Selnotor.Shared.Contracts.API.Messages.Amendment>>(acceptRequest, true);
                if (acceptResult?.Data != null)
                {
                    savedData.AddRange(mapper.Map<System.Collections.Generic.List<Amendment>>(acceptResult.Data));
                }
            }

            if (rejectDataList.Count > 0)
            {
                var rejectRequest = RequestHelper.CreateRequest($"{RequestResource}/reject", Method.POST, new ResponseList<AmendmentRejected>(rejectDataList));
                var rejectResult = await communicationService.Execute<ResponseList<Selnotor.Shared.Contracts.API.Messages.Amendment>>(rejectRequest, true);
                if (rejectResult?.Data != null)
                {
                    savedData.AddRange(mapper.Map<System.Collections.Generic.List<Amendment>>(rejectResult.Data));
                }
            }

            // The result lists accepted amendments first, then rejected ones, as the server
            // returned them. A batch whose response has no data adds nothing. Example: two
            // accepted and one rejected amendment with a null accept response give an array
            // holding only the server's copy of the rejected one.
            return savedData.ToArray();
        }

        public async Task<Guid[]> DeleteData(System.Collections.Generic.IEnumerable<Guid> data)
        {
            // A null id list sends no request, but an empty list still sends a DELETE with an
            // empty ResponseList.
            if (data == null)
            {
                return new Guid[0];
            }
            var request = RequestHelper.CreateRequest(RequestResource, Method.DELETE, new ResponseList<Guid>(data));

            var result = await communicationService.Execute<ResponseList<Guid>>(request, true);

            if (result?.Data != null)
            {
                return result.Data.ToArray();
            }
            return new Guid[0];
        }
    }
}
