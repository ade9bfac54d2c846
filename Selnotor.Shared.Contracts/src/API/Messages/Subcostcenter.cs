namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using Abstractions;

    /// <summary>
    /// Represents a subcostcenter of a <see cref="Costcenter">costcenter</see>.
    /// </summary>
    public sealed class Subcostcenter : IGuidModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the subcostcenter.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the archived date.
        /// </summary>
        public DateTime? ArchivedOn { get; set; }
    }
}
