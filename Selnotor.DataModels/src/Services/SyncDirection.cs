/*
 * Places directions 10000 apart, so ascending order is Unknown, then ToServer, then ToClient.
 */
namespace Selnotor.DataModels.Services
{
    public enum SyncDirection
    {
        Unknown = -10000,
        ToServer = 0,
        ToClient = 10000
    }
}
