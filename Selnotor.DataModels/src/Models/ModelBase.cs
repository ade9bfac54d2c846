/*
 * Base of the Guid models: abstract Id, timestamps, change notification and equality by Id.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Selnotor.DataModels.Models
{
    public abstract class ModelBase : INotifyPropertyChanged, ISyncAndModifyState, IGuidModel
    {
        public abstract Guid Id { get; set; }

        public DateTime LastModified { get; set; }
        public DateTime? LastSynchronized { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #region Equals

        /// <summary>
        /// Only reached from Equals(object) after the null and type checks.
        /// </summary>
        protected bool Equals(ModelBase other)
        {
            return Id.Equals(other.Id);
        }

        /// <summary>
        /// Equal only when the runtime types match exactly and the Ids match, so a Costcenter and a
        /// SubCostcenter with the same Id differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;

            return Equals((ModelBase)obj);
        }

        /// <summary>
        /// The hash uses Id alone, so changing Id while the object sits in a HashSet or as a
        /// dictionary key loses it.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        #endregion
    }
}
