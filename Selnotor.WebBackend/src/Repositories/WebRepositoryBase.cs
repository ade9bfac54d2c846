/*
 * Implements the shared backend round trip for synchronized models. Subclasses name a resource and
 * may override the request builders. This class maps local models to web messages, sends them
 * through the communication service and maps the server's reply back. Every list travels wrapped
 * in a ResponseList, and each method returns an empty array, not null, when its input is null or
 * the response carries no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using RestSharp;
using Selnotor.DataModels;
using Selnotor.Shared.Contracts.API;
using Selnotor.WebBackend.Utils;

namespace Selnotor.WebBackend.Repositories
{
    internal abstract class WebRepositoryBase<TData, TWebData> : IWebRepository<TData>
        where TData : class, ISyncAndModifyState, IGuidModel
        where TWebData : class
    {
        protected readonly ICommunicationService CommunicationService;
        protected readonly IMapper Mapper;

        protected WebRepositoryBase(ICommunicationService communicationService, IMapper mapper)
        {
            CommunicationService = communicationService;
            Mapper = mapper;
        }

        public abstract string RequestResource { get; }

        public async Task<TData[]> RequestData()
        {
            var request = CreateRequest();
            var result = await CommunicationService.Execute<ResponseList<TWebData>>(request, true);

            return result?.Data != null
                ? Mapper.Map<List<TData>>(result.Data).ToArray()
                : new TData[0];
        }

        public async Task<TData[]> SaveData(IEnumerable<TData> data)
        {
            if (data == null)
            {
                return new TData[0];
            }
            var savedData = new List<TData>();
            var postData = new List<TData>();
            var putData = new List<TData>();
            foreach (var item in data)
            {
                // Items never synchronized are created with POST, and items with LastSynchronized
                // set are updated with PUT. Example: of three items, two with LastSynchronized,
                // one goes in a POST and two in a PUT. Models mapped by the shown inbound maps get
                // LastSynchronized when read from the server, so they go to PUT on later saves.
                if (item.LastSynchronized.HasValue)
                {
                    putData.Add(item);
                }
                else
                {
                    postData.Add(item);
                }
            }
            if (postData.Any())
            {
                var webData = Mapper.Map<List<TWebData>>(postData);
                var request = CreatePostRequest(new ResponseList<TWebData>(webData));
                var result = await CommunicationService.Execute<ResponseList<TWebData>>(request, true);
                if (result?.Data != null)
                {
                    savedData.AddRange(Mapper.Map<List<TData>>(result.Data));
                }
            }

            if (putData.Any())
            {
                var webData = Mapper.Map<List<TWebData>>(putData);
                var request = CreatePutRequest(new ResponseList<TWebData>(webData));
                var result = await CommunicationService.Execute<ResponseList<TWebData>>(request, true);
                if (result?.Data != null)
                {
                    savedData.AddRange(Mapper.Map<List<TData>>(result.Data));
                }
            }
            // The POST batch is awaited before the PUT batch, so created items come first in the
            // result. A batch with a null reply is left out, so the result can be shorter than the
            // input.
            return savedData.ToArray();
        }


        public async Task<Guid[]> DeleteData(IEnumerable<Guid> data)
        {
            if (data == null)
            {
                return new Guid[0];
            }

            var request = CreateDeleteRequest(new ResponseList<Guid>(data));

            var result = await CommunicationService.Execute<ResponseList<Guid>>(request, true);

            return result?.Data == null ? new Guid[0] : result.Data.ToArray();
        }

        /// <summary>
        /// These builders are the extension points. DateRangeWebRepositoryBase overrides
        /// CreateRequest to add its date window, and by default all four target the bare resource
        /// path.
        /// </summary>
        protected virtual RestRequest CreateRequest()
        {
            return RequestHelper.CreateRequest(RequestResource, Method.GET);
        }

        protected virtual RestRequest CreatePostRequest(object data)
        {
            return RequestHelper.CreateRequest(RequestResource, Method.POST, data);
        }

        protected virtual RestRequest CreatePutRequest(object data)
        {
            return RequestHelper.CreateRequest(RequestResource, Method.PUT, data);
        }

        protected virtual RestRequest CreateDeleteRequest(object data)
        {
            return RequestHelper.CreateRequest(RequestResource, Method.DELETE, data);
        }
    }
}
