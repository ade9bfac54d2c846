/*
 * Contract for fetching an employee time report for a date range as raw bytes.
 */
using System;
using System.Threading.Tasks;

namespace Selnotor.WebBackend
{
    public interface IReportWebRepository
    {
        Task<byte[]> EmployeeTimeReport(DateTime from, DateTime to);
    }
}
