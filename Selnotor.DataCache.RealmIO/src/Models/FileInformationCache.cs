/*
 * Stores metadata for one file as a Realm object keyed by its string Id: the original file name, a
 * description, a MIME type and a Deleted flag required by IDeletableCacheModel. Equality needs
 * both the base equality and a matching Id, and the hash uses only Id. ToString adds the file
 * name, giving for example "FileInformationCache (42, report.pdf)".
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using PropertyChanged;
using Realms;

namespace Selnotor.DataCache.RealmIO.Models
{
    [UsedImplicitly]
    [Preserve(AllMembers = true)]
    internal sealed class FileInformationCache : RealmObject, IDeletableCacheModel
    {
        [DoNotNotify]
        public string OriginalFilename { get; set; }

        [DoNotNotify]
        public string Description { get; set; }

        [DoNotNotify]
        public string MimeType { get; set; }

        [DoNotNotify]
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// The flag is stored on the record, and the object stays in the realm while it is set.
        /// </summary>
        [DoNotNotify]
        public bool Deleted { get; set; }

        [DoNotNotify]
        public DateTimeOffset LastModified { get; set; }

        [DoNotNotify]
        public DateTimeOffset? LastSynchronized { get; set; }

        public override string ToString()
        {
            return $"{GetType().Name} ({Id}, {OriginalFilename})";
        }

        private bool Equals(FileInformationCache other)
        {
            return base.Equals(other) && string.Equals(Id, other.Id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is FileInformationCache && Equals((FileInformationCache) obj);
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0.
            return Id?.GetHashCode() ?? 0;
        }
    }
}
