/*
 * Adds a Deleted flag that raises PropertyChanged on every set, even when the value is unchanged.
 */
namespace Selnotor.DataModels.Models
{
    public abstract class SoftDeleteModelBase : ModelBase, ISoftDeleteGuidModel
    {
        private bool deleted;

        public bool Deleted
        {
            get => deleted;
            set
            {
                deleted = value;
                OnPropertyChanged(nameof(Deleted));
            }
        }
    }
}
