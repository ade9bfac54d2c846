namespace Selnotor.Shared.Contracts.Abstractions
{
    using System;

    /// <summary>
    /// Represents a model of a guid entity.
    /// </summary>
    public interface IGuidModel
    {
        /// <summary>
        /// Gets or sets the unique Guid.
        /// </summary>
        /// <value>Guid of entry.</value>
        Guid Id { get; set; }
    }
}
