namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using Abstractions;

    /// <summary>
    /// Represents an accepted amendment.
    /// </summary>
    public sealed class AmendmentAccepted : IGuidModel
    {
        /// <summary>
        /// Gets or sets the id of the <see cref="Amendment">amendment</see>.
        /// </summary>
        public Guid Id { get; set; }
    }
}
