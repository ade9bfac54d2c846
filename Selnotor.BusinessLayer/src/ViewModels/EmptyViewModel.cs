/*
 * View model without state or behavior, for views that need no data.
 */
using MvvmCross.ViewModels;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class EmptyViewModel : MvxViewModel
    {
        public EmptyViewModel()
        {
        }
    }
}
