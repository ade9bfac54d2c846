namespace Selnotor.Shared.Contracts.API.Integrations.v1.Messages
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a working time model.
    /// </summary>
    public sealed class WorkingTimeModel : ExternalBaseModel
    {
        /// <summary>
        /// Gets or sets a description of the working-time-model.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the archived date.
        /// </summary>
        public DateTime? ArchivedOn { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IList{T}">list</see> of working times.
        /// </summary>
        public Dictionary<DayOfWeek, IList<ClockInOut>> WorkingTimes { get; set; }
    }
}
