/*
 * Looks up stored jobs by date and gathers the holidays that fall inside a time range. Every query
 * loads all jobs from the repository and filters them in memory, treating a job with no end date
 * as still running. GetHolidaysForJobsInTimeframe builds on Get: it takes the holiday calendars of
 * the jobs that overlap the range and turns each holiday into a concrete date.
 */
namespace Selnotor.BusinessLayer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Selnotor.DataCache;
    using Selnotor.DataModels.Models;
    using Selnotor.DataModels.Services;
    using Selnotor.Shared.Core.Extensions.Models;

    public sealed class JobsService : IJobsService
    {
        public JobsService(IRepository<Job> jobRepository)
        {
            this.jobRepository = jobRepository;
        }

        /// <summary>
        /// The newest job is the one with the latest StartDate. The result is null when the
        /// repository is empty.
        /// </summary>
        public async Task<Job> GetLastKnownJob()
        {
            return this.jobRepository.GetAll().OrderByDescending(o => o.StartDate).FirstOrDefault();
        }

        /// <summary>
        /// A job matches if it starts before the next midnight and ends on or after this day's
        /// midnight, so a job starting at 18:00 on the day still matches. SingleOrDefault throws if
        /// two jobs overlap the day.
        /// </summary>
        public async Task<Job> JobAtDate(DateTime date)
        {
            return this.jobRepository.GetAll()
                .SingleOrDefault(j => j.StartDate < date.Date.AddDays(1) && (j.EndDate >= date.Date || !j.EndDate.HasValue));
        }

        /// <summary>
        /// This is an overlap test: a job starts before toDate and ends on or after fromDate. A job
        /// with no end date overlaps every range after its start.
        /// </summary>
        public async Task<IEnumerable<Job>> Get(DateTime fromDate, DateTime toDate)
        {
            return this.jobRepository.GetAll()
                .Where(j => j.StartDate < toDate && (j.EndDate >= fromDate || !j.EndDate.HasValue));
        }

        /// <summary>
        /// The same holiday can appear twice in the result if two distinct calendars both contain
        /// it.
        /// </summary>
        public async Task<IList<DateTime>> GetHolidaysForJobsInTimeframe(DateTime fromDate, DateTime toDate)
        {
            var result = (await this.Get(fromDate, toDate)).ToList();

            var returnList = new List<DateTime>();

            foreach (var calendar in
                result.Where(w => w.HolidayCalendar != null).Select(s => s.HolidayCalendar).Distinct())
            {
                // Each holiday is mapped into every calendar year the range touches, so a range
                // that crosses a year boundary gets both years' holidays.
                for (var i = fromDate.Year; i <= toDate.Year; i++)
                {
                    foreach (var holiday in calendar.Holidays)
                    {
                        var date = holiday.ToDateTimeOfYear(i).Date;
                        // The holiday is a midnight value and the upper bound stretches to
                        // 23:59:59 of toDate's day. If fromDate carries a time after midnight, a
                        // holiday on that same day is excluded.
                        if (date >= fromDate && date <= toDate.Date.Add(new TimeSpan(23, 59, 59)))
                        {
                            returnList.Add(date);
                        }
                    }
                }
            }

            return returnList;
        }

        private readonly IRepository<Job> jobRepository;
    }
}
