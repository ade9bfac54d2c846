namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using System.Collections.Generic;
    using Abstractions;

    /// <summary>
    /// Represents a costcenter of a company.
    /// </summary>
    public sealed class Costcenter : IGuidModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the costcenter.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the archived date.
        /// </summary>
        public DateTime? ArchivedOn { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IList{T}">list</see> of <see cref="Subcostcenter">subcostcenters</see>.
        /// </summary>
        public IList<Subcostcenter> SubCostcenters { get; set; }
    }
}
