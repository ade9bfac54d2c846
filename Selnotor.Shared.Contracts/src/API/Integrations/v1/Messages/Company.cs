namespace Selnotor.Shared.Contracts.API.Integrations.v1.Messages
{
    /// <summary>
    /// Represents a company.
    /// </summary>
    public sealed class Company : ExternalReferenceBaseModel
    {
        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        public string CompanyName { get; set; }
    }
}
