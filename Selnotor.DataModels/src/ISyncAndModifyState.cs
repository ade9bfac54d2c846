/*
 * Modification time plus a nullable synchronization time, which may be absent.
 */
using System;

namespace Selnotor.DataModels
{
    public interface ISyncAndModifyState
    {
        DateTime LastModified { get; set; }
        DateTime? LastSynchronized { get; set; }
    }
}
