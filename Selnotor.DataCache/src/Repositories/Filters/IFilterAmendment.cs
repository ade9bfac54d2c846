/*
 * Filter contract for Amendment records, with a settable AmendmentStatus criterion.
 */
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.Repositories.Filters
{
    public interface IFilterAmendment : IFilter<Amendment>
    {
        AmendmentStatus Status { get; set; }
    }
}
