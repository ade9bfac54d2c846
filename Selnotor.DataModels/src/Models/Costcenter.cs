/*
 * A costcenter, optionally archived, with sub costcenters that GetAllObjects walks.
 */
using System;
using System.Collections.Generic;

namespace Selnotor.DataModels.Models
{
    public sealed class Costcenter : ModelBase
    {
        public override Guid Id { get; set; }

        public string Name { get; set; }

        public DateTime? ArchivedOn { get; set; }

        public List<SubCostcenter> SubCostcenters { get; set; }
    }
}
