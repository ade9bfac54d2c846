/*
 * Base for dialog results, carrying a Canceled flag that the subclass constructor sets first.
 */
namespace Selnotor.DataModels.DialogModels
{
    public abstract class CancelableDialogResultBase
    {
        protected CancelableDialogResultBase(bool canceled)
        {
            this.Canceled = canceled;
        }

        public bool Canceled { get; set; }
    }
}
