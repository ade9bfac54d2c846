/*
 * Narrows a query of cached amendments to those whose stored integer status matches the chosen
 * amendment status.
 */
using System.Linq;
using System.Linq.Expressions;
using Selnotor.DataCache.Repositories.Filters;
using Selnotor.DataCache.RealmIO.Models;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.RealmIO.Repositories.Filters
{
    internal sealed class AmendmentFilter : FilterBase<Amendment, AmendmentCache>, IFilterAmendment
    {
        public AmendmentStatus Status { get; set; }

        public override IQueryable<AmendmentCache> ConstructFilter(IQueryable<AmendmentCache> data)
        {
            // The enum is cast outside the lambda, so the expression compares the integer field
            // with a captured integer.
            var status = (int)Status;
            return data.Where(entity => entity.Status == status);
        }
    }
}
