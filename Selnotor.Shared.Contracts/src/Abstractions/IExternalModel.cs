namespace Selnotor.Shared.Contracts.Abstractions
{
    using System;

    /// <summary>
    /// Defines the minimum information an external model shall implement.
    /// </summary>
    public interface IExternalModel
    {
        /// <summary>
        /// Gets or sets the internal id of Selnotor.
        /// </summary>
        Guid SelnotorId { get; set; }
    }
}
