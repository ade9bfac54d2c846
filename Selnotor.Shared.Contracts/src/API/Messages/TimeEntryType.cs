namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using Abstractions;

    /// <summary>
    /// Represents a type of a job time entry.
    /// </summary>
    public sealed class TimeEntryType : IGuidModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets whether it is a productive type.
        /// </summary>
        public bool IsProductive { get; set; }

        /// <summary>
        /// Gets or sets whether it requires an image for each entry.
        /// </summary>
        public bool RequiresImage { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }
    }
}
