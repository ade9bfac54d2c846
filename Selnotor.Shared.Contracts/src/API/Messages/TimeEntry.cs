namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using System.Collections.Generic;
    using Abstractions;
    using Abstractions.Models;

    /// <summary>
    /// Represents a time entry of a job.
    /// </summary>
    public sealed class TimeEntry : ITimeEntry, ISoftDeleteModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets a comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets whether it is soft deleted.
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// Gets or sets the job <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid JobId { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DateTime">date</see> when the entry shall be tracked.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end <see cref="DateTime">date</see> of the job time entry.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets the duration in hours which has been calculated by <see cref="StartTime"/> and <see cref="EndTime"/>.
        /// </summary>
        public decimal Duration { get; set; }

        /// <summary>
        /// Gets or sets the amount in hours of the breaks which occurred during the time entry.
        /// </summary>
        public decimal Breaks { get; set; }

        /// <summary>
        /// Gets or sets whether shall use optional breaks.
        /// </summary>
        public bool UseOptionalBreaks { get; set; }

        /// <summary>
        /// Gets or sets whether the job time entry is locked (already handed over to invoice).
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// Gets or sets a possible <see cref="Guid">costcenter</see> id.
        /// </summary>
        public Guid? CostcenterId { get; set; }

        /// <summary>
        /// Gets or sets a possible <see cref="Guid">subcostcenter</see> id.
        /// </summary>
        public Guid? SubcostcenterId { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Guid">type identifier</see>.
        /// </summary>
        public Guid TypeId { get; set; }

        /// <summary>
        /// Gets or sets all images which has been taken at <see cref="Comment">commenting </see>of entry.
        /// </summary>
        public IList<FileInformation> Images { get; set; }
    }
}
