namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using Abstractions;

    /// <summary>
    /// Represents a rejected amendment.
    /// </summary>
    public sealed class AmendmentRejected : IGuidModel
    {
        /// <summary>
        /// Gets or sets the id of the <see cref="Amendment">amendment</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets an <see cref="AmendmentMessage">message</see> which explains the rejection.
        /// </summary>
        public AmendmentMessage Message { get; set; }
    }
}
