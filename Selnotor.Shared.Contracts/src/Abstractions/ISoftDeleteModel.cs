namespace Selnotor.Shared.Contracts.Abstractions
{
    /// <summary>
    /// Defines a model which can be "soft deleted" (marked as deleted but not physically deleted in database).
    /// </summary>
    public interface ISoftDeleteModel : IGuidModel
    {
        /// <summary>
        /// Gets or sets whether it is soft deleted.
        /// </summary>
        bool Deleted { get; set; }
    }
}
