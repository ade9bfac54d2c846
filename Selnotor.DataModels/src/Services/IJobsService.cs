/*
 * Job lookups: the job at a date, the last known job, jobs in a range, and holiday dates for jobs
 * in a timeframe.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Selnotor.DataModels.Models;

namespace Selnotor.DataModels.Services
{
    public interface IJobsService
    {
        Task<Job> JobAtDate(DateTime date);

        Task<Job> GetLastKnownJob();

        Task<IEnumerable<Job>> Get(DateTime fromDate, DateTime toDate);

        Task<IList<DateTime>> GetHolidaysForJobsInTimeframe(DateTime fromDate, DateTime toDate);
    }
}
