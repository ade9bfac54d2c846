/*
 * Limits the inherited GET to a window of days around today read from user settings. All other
 * requests are inherited unchanged.
 */
using System;
using AutoMapper;
using RestSharp;
using Selnotor.DataModels;
using Selnotor.DataModels.Services;
using Selnotor.WebBackend.Utils;

namespace Selnotor.WebBackend.Repositories
{
    internal abstract class DateRangeWebRepositoryBase<TData, TWebData> : WebRepositoryBase<TData, TWebData> where TData : class, ISyncAndModifyState, IGuidModel where TWebData : class
    {
        protected readonly IUserSettingsService UserSettingsService;

        protected DateRangeWebRepositoryBase(ICommunicationService communicationService, IUserSettingsService userSettingsService, IMapper mapper) : base(communicationService, mapper)
        {
            UserSettingsService = userSettingsService;
            var from = UserSettingsService.SyncFromDays;
            var to = UserSettingsService.SyncToDays;
            From = DateTime.Today.AddDays(from * -1);
            // The window is fixed at construction from local midnight. With SyncFromDays 30 and
            // SyncToDays 7, From is 30 days before today and To is the start of the eighth day
            // ahead, so the seventh day is fully included.
            To = DateTime.Today.AddDays(to + 1);
        }

        public DateTime From { get; }
        public DateTime To { get; }

        protected override RestRequest CreateRequest() => RequestHelper.CreateRequest(RequestResource, Method.GET, From, To);
    }
}
