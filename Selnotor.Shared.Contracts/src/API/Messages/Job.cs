namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using Abstractions;

    /// <summary>
    /// Represents a job of a user at a company.
    /// </summary>
    public sealed class Job : IGuidModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DateTime">date</see> when the job starts.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DateTime">date</see> when the job ends, if any.
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Gets or sets the company <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid CompanyId { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="WorkingTimeModel">working time model</see> of the job.
        /// </summary>
        public WorkingTimeModel WorkingTimeModel { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="HolidayCalendar">holiday calendar</see> of the job.
        /// </summary>
        public HolidayCalendar HolidayCalendar { get; set; }
    }
}
