/*
 * A named sub costcenter that may be archived.
 */
using System;

namespace Selnotor.DataModels.Models
{
    public sealed class SubCostcenter : ModelBase
    {
        public override Guid Id { get; set; }

        public string Name { get; set; }

        public DateTime? ArchivedOn { get; set; }
    }
}
