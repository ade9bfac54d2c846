namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using Abstractions;

    /// <summary>
    /// Represents the information of a stored file.
    /// </summary>
    public sealed class FileInformation : IGuidModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the original name of the file.
        /// </summary>
        public string OriginalFilename { get; set; }

        /// <summary>
        /// Gets or sets a description of the file.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the mime type of the file.
        /// </summary>
        public string MimeType { get; set; }
    }
}
