/*
 * Gives the drawer, amendment, rapport and absence screens each a private helper that finds a
 * Toolbar by view id in the activity's layout and hands it to SetSupportActionBar; call it after
 * SetContentView, or the lookup finds nothing.
 */
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Selnotor.Client.Android.Views
{
    // The toolbar of each screen's layout becomes its support action bar.
    public partial class DrawerView
    {
        private void HookupToolbar(int toolbarId) => SetSupportActionBar(FindViewById<Toolbar>(toolbarId));
    }

    public sealed partial class AmendmentView
    {
        private void HookupToolbar(int toolbarId) => SetSupportActionBar(FindViewById<Toolbar>(toolbarId));
    }

    public sealed partial class RapportView
    {
        private void HookupToolbar(int toolbarId) => SetSupportActionBar(FindViewById<Toolbar>(toolbarId));
    }

    public sealed partial class AbsenceView
    {
        private void HookupToolbar(int toolbarId) => SetSupportActionBar(FindViewById<Toolbar>(toolbarId));
    }
}
