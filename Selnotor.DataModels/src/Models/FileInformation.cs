/*
 * Stored file metadata: original name, description and MIME type, with a Deleted flag.
 */
using System;

namespace Selnotor.DataModels.Models
{
    public sealed class FileInformation : SoftDeleteModelBase
    {
        public override Guid Id { get; set; }
        public string OriginalFilename { get; set; }
        public string Description { get; set; }
        public string MimeType { get; set; }
    }
}
