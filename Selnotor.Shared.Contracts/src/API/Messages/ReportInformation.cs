namespace Selnotor.Shared.Contracts.API.Messages
{
    /// <summary>
    /// Defines a report information (not a complete model/dto).
    /// </summary>
    /// <remarks>Shall only be used as response from report generation.</remarks>
    public sealed class ReportInformation
    {
        /// <summary>
        /// Gets or sets the server defined report filename.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Gets or sets the description of the report.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the mime type of the report.
        /// </summary>
        public string MimeType { get; set; }
    }
}
