namespace Selnotor.Shared.Contracts.API.Integrations.v1.Messages
{
    using System;
    using Abstractions;

    /// <summary>
    /// Defines a base model for external usage (third party mapping).
    /// </summary>
    public abstract class ExternalBaseModel : IExternalModel
    {
        /// <summary>
        /// Gets or sets the internal id of Selnotor.
        /// </summary>
        public Guid SelnotorId { get; set; }
    }
}
