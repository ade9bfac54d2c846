namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using System.Collections.Generic;
    using Abstractions;

    /// <summary>
    /// Represents a company.
    /// </summary>
    public sealed class Company : IGuidModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="CompanySettings">settings</see> of the company.
        /// </summary>
        public CompanySettings Settings { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IList{T}">list</see> of <see cref="Costcenter">costcenters</see>.
        /// </summary>
        public IList<Costcenter> Costcenters { get; set; }
    }
}
