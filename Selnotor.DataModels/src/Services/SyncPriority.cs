/*
 * Gives High a negative value and Low a positive one, so ascending order puts High first.
 */
namespace Selnotor.DataModels.Services
{
    public enum SyncPriority
    {
        High = -100,
        Normal = 0,
        Low = 100
    }
}
