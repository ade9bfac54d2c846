namespace Selnotor.Shared.Contracts.Abstractions
{
    /// <summary>
    /// Defines an external model which carries a reference id.
    /// </summary>
    public interface IExternalReferencedModel : IExternalModel
    {
        /// <summary>
        /// Gets or sets an external reference id to bind possible with an external entity.
        /// </summary>
        string ExternalId { get; set; }
    }
}
