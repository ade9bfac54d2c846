/*
 * Holds a single integer company setting as a Realm object, which CompanyCache.Settings points to.
 */
using JetBrains.Annotations;
using PropertyChanged;
using Realms;

namespace Selnotor.DataCache.RealmIO.Models
{
    [UsedImplicitly]
    [Preserve(AllMembers = true)]
    internal sealed class CompanySettingsCache : RealmObject
    {
        [DoNotNotify]
        public int ClockInOutTimeSlice { get; set; }
    }
}
