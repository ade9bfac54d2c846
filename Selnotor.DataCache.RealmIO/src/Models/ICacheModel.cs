using System;

namespace Selnotor.DataCache.RealmIO.Models
{
    /// <summary>
    /// Both timestamps are UTC; LastSynchronized is null until the item was synchronized.
    /// </summary>
    internal interface ICacheModel : IIdModel
    {
        /// <summary>
        /// The UTC date time that this cacheable item was last modified
        /// </summary>
        DateTimeOffset LastModified { get; set; }

        /// <summary>
        /// UTC date time that this cacheable item was last synchronized
        /// with the server, 
        /// </summary>
        DateTimeOffset? LastSynchronized { get; set; }
    }
}
