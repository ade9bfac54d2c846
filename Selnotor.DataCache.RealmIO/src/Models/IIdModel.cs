namespace Selnotor.DataCache.RealmIO.Models
{
    /// <summary>
    /// Id matches the server side id of the item.
    /// </summary>
    internal interface IIdModel
    {
        /// <summary>
        /// The Mongo Database / API Id of this item
        /// </summary>
        string Id { get; set; }
    }
}
