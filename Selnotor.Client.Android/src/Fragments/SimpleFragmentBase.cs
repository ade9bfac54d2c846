/*
 * Base class for MvvmCross fragments that only supply a Layout id. OnCreateView inflates that
 * layout with bindings to the fragment's ViewModel. Helpers tint menu icons for the action bar and
 * set the title or subtitle, doing nothing when the fragment has no activity.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using Selnotor.Client.Android.Utils;

namespace Selnotor.Client.Android.Fragments
{
    [global::Android.Runtime.Preserve(AllMembers = true)]
    public abstract class SimpleFragmentBase<TViewModel> : MvxFragment<TViewModel> where TViewModel : class, IMvxViewModel
    {
        protected MvxActivity MvxActivity => Activity as MvxActivity;

        protected abstract int Layout { get; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The base view is discarded. The layout is inflated with a null root so it is not
            // attached to the container, and BindingInflate binds it to the ViewModel.
            var view = this.BindingInflate(Layout, null);
            return view;
        }

        protected void ApplyActionBarTint(IMenu menu, int menuId)
        {
            var item = menu.FindItem(menuId);
            // Ids not in the menu, and items without an icon, are skipped.
            if (item?.Icon != null)
            {
                item.SetIcon(AndroidUtils.ApplyActionBarTint(Context, item.Icon));
            }
        }

        protected void SetTitle(string title)
        {
            if (Activity == null)
            {
                return;
            }

            Activity.Title = title;
            if (MvxActivity?.SupportActionBar != null)
            {
                MvxActivity.SupportActionBar.Title = title;
            }
        }

        /// <summary>
        /// The subtitle goes only to the support action bar; the activity has no separate subtitle
        /// to set.
        /// </summary>
        protected void SetSubtitle(string subtitle)
        {
            if (Activity == null)
            {
                return;
            }

            if (MvxActivity?.SupportActionBar != null)
            {
                MvxActivity.SupportActionBar.Subtitle = subtitle;
            }
        }
    }
}
