namespace Selnotor.Shared.Contracts.Abstractions.Models
{
    using System;

    /// <summary>
    /// Represents a model of a time entry.
    /// </summary>
    public interface ITimeEntry
    {
        /// <summary>
        /// Gets or sets the <see cref="DateTime">date</see> when the entry shall be tracked.
        /// </summary>
        DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end <see cref="DateTime">date</see> of the job time entry.
        /// </summary>
        DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets whether shall use optional breaks.
        /// </summary>
        bool UseOptionalBreaks { get; set; }
    }
}
