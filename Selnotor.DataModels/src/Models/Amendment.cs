/*
 * An amendment record referring to a TimeEntry. It has its own start and end times, type,
 * costcenters, break choice and status, plus a thread of messages that GetAllObjects walks.
 */
using System;
using System.Collections.Generic;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.DataModels.Models
{
    public sealed class Amendment : SoftDeleteModelBase, ITimeEntry
    {
        public override Guid Id { get; set; }

        /// <summary>
        /// Starts as Creating, the zero value, unless set.
        /// </summary>
        public AmendmentStatus Status { get; set; }

        public Costcenter Costcenter { get; set; }
        public SubCostcenter SubCostcenter { get; set; }
        public TimeEntry TimeEntry { get; set; }
        public TimeEntryType TimeEntryType { get; set; }

        public List<AmendmentMessage> Messages { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public bool UseOptionalBreaks { get; set; }
    }
}
