/*
 * A disposable database session that exposes its underlying Realm instance.
 */
using System;
using Realms;

namespace Selnotor.DataCache.RealmIO
{
    public interface IRealmIODatabaseSessionContext : IDatabaseSessionContext, IDisposable
    {
        Realm Realm { get; }
    }
}
