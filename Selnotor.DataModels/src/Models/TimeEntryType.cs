/*
 * A kind of time entry; IsProductive feeds the duration calculation in UpdateDuration.
 */
using System;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.DataModels.Models
{
    public sealed class TimeEntryType : ModelBase
    {
        public override Guid Id { get; set; }

        public bool IsProductive { get; set; }

        public bool RequiresImage { get; set; }

        public string Description { get; set; }
    }
}
