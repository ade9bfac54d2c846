namespace Selnotor.DataCache
{
    /// <summary>
    /// The out variance lets a service of a derived context be used where one of a base context is
    /// expected.
    /// </summary>
    public interface IDatabaseSessionService<out TContext> : IDatabaseService
        where TContext : IDatabaseSessionContext
    {
        /// <summary>
        /// Returns a context which was opened against the current users database
        /// </summary>
        TContext OpenSession();
    }
}
