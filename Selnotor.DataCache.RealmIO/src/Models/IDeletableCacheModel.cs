namespace Selnotor.DataCache.RealmIO.Models
{
    /// <summary>
    /// Deleted marks an item for deletion instead of removing it immediately.
    /// </summary>
    internal interface IDeletableCacheModel : ICacheModel
    {
        /// <summary>
        /// If the cached model is marked for deletion
        /// </summary>
        bool Deleted { get; set; }
    }
}
