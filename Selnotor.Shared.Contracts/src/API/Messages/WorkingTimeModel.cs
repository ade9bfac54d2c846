namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using System.Collections.Generic;
    using Abstractions;

    /// <summary>
    /// Represents a working time modell.
    /// </summary>
    public sealed class WorkingTimeModel : IGuidModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets a description of the working time model.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the archived date.
        /// </summary>
        public DateTime? ArchivedOn { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IList{T}">list</see> of working times.
        /// </summary>
        public IList<WorkingTime> WorkingTimes { get; set; }
    }
}
