/*
 * A company with settings and the costcenters that GetAllObjects walks from it.
 */
using System;
using System.Collections.Generic;

namespace Selnotor.DataModels.Models
{
    public sealed class Company : ModelBase
    {
        public override Guid Id { get; set; }
        public string Name { get; set; }

        public CompanySettings Settings { get; set; }

        public List<Costcenter> Costcenters { get; set; }
    }
}
