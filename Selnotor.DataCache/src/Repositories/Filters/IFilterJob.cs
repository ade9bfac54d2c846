/*
 * Filter contract for Job records, with optional nullable FromDate and ToDate bounds.
 */
using System;
using Selnotor.DataModels;
using Selnotor.DataModels.Models;

namespace Selnotor.DataCache.Repositories.Filters
{
    public interface IFilterJob : IFilter<Job>
    {
        DateTime? FromDate { get; set; }
        DateTime? ToDate { get; set; }
    }
}
