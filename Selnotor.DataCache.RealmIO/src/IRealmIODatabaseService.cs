namespace Selnotor.DataCache.RealmIO
{
    /// <summary>
    /// The current user's Realm database; each OpenSession gives a session to dispose when done.
    /// </summary>
    public interface IRealmIODatabaseService : IDatabaseSessionService<IRealmIODatabaseSessionContext>
    {
    }
}
