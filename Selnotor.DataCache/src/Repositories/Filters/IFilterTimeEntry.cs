/*
 * Filter contract for TimeEntry records, with the same nullable FromDate and ToDate bounds as
 * jobs.
 */
using System;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.Repositories.Filters
{
    public interface IFilterTimeEntry : IFilter<TimeEntry>
    {
        DateTime? FromDate { get; set; }
        DateTime? ToDate { get; set; }
    }
}
