/*
 * A synchronization record with date, outcome and text. It is compared by Id and exact runtime
 * type like ModelBase, though it does not derive from it.
 */
using System;

namespace Selnotor.DataModels.Models
{
    public sealed class SynchronizationInfo : IGuidModel
    {
        public DateTime Date { get; set; }
        public bool Succsessful { get; set; }
        public string Information { get; set; }

        public Guid Id { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;

            return Id.Equals(((SynchronizationInfo)obj).Id);
        }

        /// <summary>
        /// Hash from Id only, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
