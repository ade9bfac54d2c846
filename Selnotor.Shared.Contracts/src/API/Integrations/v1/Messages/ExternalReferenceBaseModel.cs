namespace Selnotor.Shared.Contracts.API.Integrations.v1.Messages
{
    using Abstractions;

    /// <summary>
    /// Defines an external model with a reference id.
    /// </summary>
    public abstract class ExternalReferenceBaseModel : ExternalBaseModel, IExternalReferencedModel
    {
        /// <summary>
        /// Gets or sets an external reference id to bind possible with an external entity.
        /// </summary>
        public string ExternalId { get; set; }
    }
}
