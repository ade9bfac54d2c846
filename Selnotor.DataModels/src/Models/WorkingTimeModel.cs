/*
 * A named, archivable set of per-weekday working times used by jobs.
 */
using System;
using System.Collections.Generic;

namespace Selnotor.DataModels.Models
{
    public sealed class WorkingTimeModel : ModelBase
    {
        public override Guid Id { get; set; }

        public string Description { get; set; }

        public DateTime? ArchivedOn { get; set; }

        public IList<WorkingTime> WorkingTimes { get; set; }
    }
}
