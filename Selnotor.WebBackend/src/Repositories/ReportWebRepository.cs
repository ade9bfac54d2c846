/*
 * Downloads the employee time report for a period as raw bytes from the backend's
 * Report/EmployeeTimeReport resource.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using Selnotor.DataModels;
using Selnotor.WebBackend.Utils;

namespace Selnotor.WebBackend.Repositories
{
    internal sealed class ReportWebRepository : IReportWebRepository
    {
        private readonly ICommunicationService communicationService;

        public ReportWebRepository(ICommunicationService communicationService)
        {
            this.communicationService = communicationService;
        }

        /// <inheritdoc />
        public async Task<byte[]> EmployeeTimeReport(DateTime from, DateTime to)
        {
            // The dates go through the same CreateRequest overload that date-range repositories
            // use for their sync window, but here the caller chooses both bounds.
            var request = RequestHelper.CreateRequest("Report/EmployeeTimeReport", Method.GET, from, to);
            return await communicationService.ExecuteData(request, true);
        }
    }
}
