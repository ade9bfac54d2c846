namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using System.Collections.Generic;
    using Abstractions;
    using Abstractions.Models;

    /// <summary>
    /// Represents an amendment request.
    /// </summary>
    public sealed class Amendment : ISoftDeleteModel, ITimeEntry
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="AmendmentStatus">Status</see> of the amendment request.
        /// </summary>
        public AmendmentStatus Status { get; set; }

        /// <summary>
        /// Gets or sets whether it is soft deleted.
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DateTime">date</see> when the entry shall be tracked.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end <see cref="DateTime">date</see> of the job time entry.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets whether shall use optional breaks.
        /// </summary>
        public bool UseOptionalBreaks { get; set; }

        /// <summary>
        /// Gets or sets a possible <see cref="Guid">costcenter</see> id.
        /// </summary>
        public Guid? CostcenterId { get; set; }

        /// <summary>
        /// Gets or sets a possible <see cref="Guid">subcostcenter</see> id.
        /// </summary>
        public Guid? SubcostcenterId { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Guid">time entry id</see> to amend.
        /// </summary>
        public Guid TimeEntryId { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Guid">time entry type id</see> to amend.
        /// </summary>
        public Guid TimeEntryTypeId { get; set; }

        /// <summary>
        /// Gets or sets a list of <see cref="AmendmentMessage">messages</see>.
        /// </summary>
        public IList<AmendmentMessage> Messages { get; set; }
    }
}
