/*
 * Hosts the main screen: a navigation drawer whose items call navigation methods on
 * DrawerViewModel, a badge with the amendment count, and opening the amendments screen from an
 * incoming intent. The intent's Amendment extra holds a serialized view model request. It is
 * checked in OnCreate and on every resume, and removed once read. OnNewIntent always shows the
 * amendments screen. The visible and checked drawer items are recomputed each time the options
 * menu is prepared, which the ResetClient message forces. Destroying the activity starts the
 * platform background service.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.Navigation;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Selnotor.BusinessLayer.ApplicationMessages;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.Client.Android.Fragments;
using IMenu = Android.Views.IMenu;

namespace Selnotor.Client.Android.Views
{
  [SuppressMessage("ReSharper", "UnusedMember.Global", Justification = "Instanciated by the OS shell")]
  [MvxActivityPresentation]
  [IntentFilter(new[] { "selnotor.client.android" }, Categories = new[] { Intent.CategoryDefault })]
  public partial class DrawerView : MvxActivity<DrawerViewModel>
  {
    public DrawerLayout DrawerLayout { get; set; }
    private global::Android.Widget.TextView amendmentCountTextView;
    // The menu item this class last checked. It is unchecked and cleared before another item is
    // checked.
    private IMenuItem lastMenuItem;
    private NavigationView navigationView;
    // Kept in a field because the MvvmCross messenger keeps a subscription only while its token is
    // referenced.
    private MvxSubscriptionToken onResetClientToken;

    protected void NavigateToRequestIfPresent(Intent intent)
    {
      // Returns early when the intent has no Amendment extra, as in a normal launch.
      var amendmentExtra = intent.GetStringExtra("Amendment");

      if (amendmentExtra == null)
      {
        return;
      }
      
      // The extra is taken once, so a later resume does not open the screen again.
      intent.RemoveExtra("Amendment");
      var dispatcher = MvvmCross.Mvx.IoCProvider.Resolve<IMvxViewDispatcher>();
      var serializer = MvvmCross.Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>();
      // The extra holds an MvxViewModelRequest serialized with the navigation serializer. A null
      // result fails the type check below and is dropped.
      var request = serializer.Serializer.DeserializeObject<MvxViewModelRequest>(amendmentExtra);
      // The app's notification asks only for the amendments; any other request is not shown.
      if (request?.ViewModelType != typeof(AmendmentsViewModel))
      {
        return;
      }

      dispatcher.ShowViewModel(request);
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      // Xamarin.Essentials needs this activity and its saved state before its APIs are used from
      // this screen.
      Xamarin.Essentials.Platform.Init(this, savedInstanceState);
      SetContentView(Resource.Layout.DrawerView);

      lastMenuItem = null;
      var messenger = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>();
      onResetClientToken = messenger.SubscribeOnMainThread<ResetClient>((msg) =>
      {
        // Rebuilding the options menu calls OnPrepareOptionsMenu, which refreshes which drawer
        // items are shown and checked.
        InvalidateOptionsMenu();
      });

      SetupDrawerLayout();
      SetupNavDrawer();
      HookupToolbar(Resource.Id.toolbare);
      SetTitle(Resource.String.navbar_today_header);
      NavigateToRequestIfPresent(Intent);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    protected override void OnResume()
    {
      base.OnResume();
      // This also covers intents delivered through OnNewIntent, because that method stores the new
      // intent before the resume.
      NavigateToRequestIfPresent(Intent);
    }

    protected override void OnNewIntent(Intent intent)
    {
      // Stored first so that Intent, which OnResume reads later, refers to the new intent.
      Intent = intent;
      base.OnNewIntent(intent);
      // Every new intent shows the amendments screen, without reading its extras.
      var request = new MvxViewModelRequest<AmendmentsViewModel>();
      var dispatcher = MvvmCross.Mvx.IoCProvider.Resolve<IMvxViewDispatcher>();
      dispatcher.ShowViewModel(request);
    }

    protected override void OnViewModelSet()
    {
      base.OnViewModelSet();
      if (ViewModel is null)
      {
        return;
      }

      // Removing before adding keeps a single subscription if OnViewModelSet runs more than once.
      ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
      ViewModel.PropertyChanged += ViewModel_PropertyChanged;
    }
    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only the amendment badge count is handled; other property changes are ignored.
      if (e.PropertyName != nameof(DrawerViewModel.AmendmentBadgeCount))
      {
        return;
      }
      UpdateAmendmentsCount();
    }

    public override bool OnPrepareOptionsMenu(IMenu menu)
    {
      // Recomputes the visible and checked drawer items every time the options menu is prepared.
      UpdateNavMenu();
      return base.OnPrepareOptionsMenu(menu);
    }

    public override void OnBackPressed()
    {
      // The drawer may not have been found yet, so it is looked up lazily here.
      if (DrawerLayout is null)
      {
        SetupDrawerLayout();
      }
      
      // When the drawer is open, back closes it; otherwise the usual back handling runs.
      if (DrawerLayout?.IsDrawerOpen(GravityCompat.Start) == true)
      {
        DrawerLayout.CloseDrawers();
      }
      else
      {
        base.OnBackPressed();
      }
    }

    protected override void OnDestroy()
    {
      var platformTasksService = MvvmCross.Mvx.IoCProvider.Resolve<Selnotor.DataModels.Services.IPlatformTasksService>();

      // The background service starts when this activity is destroyed, before the base clean-up.
      platformTasksService.StartBackgroundService();

      base.OnDestroy();
    }

    private void SetupDrawerLayout()
    {
      if (DrawerLayout != null)
      {
        return;
      }

      DrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
    }

    private void SetupNavDrawer()
    {
      if (navigationView != null)
      {
        return;
      }

      navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);
      if (navigationView != null)
      {
        var menuItem = navigationView.Menu.FindItem(Resource.Id.nav_amendment);
        // The nav_amendment menu item must have a TextView as its action view; that TextView shows
        // the badge count.
        amendmentCountTextView = (TextView)menuItem.ActionView;

        amendmentCountTextView.Gravity = GravityFlags.CenterVertical;
        navigationView.NavigationItemSelected += (sender, e) =>
        {
          // Unchecks the previously checked item so that only the chosen one stays checked.
          if (lastMenuItem != null)
          {
            lastMenuItem.SetChecked(false);
            lastMenuItem = null;
          }
          e.MenuItem.SetChecked(true);
          SelectDrawerItem(e.MenuItem);
          DrawerLayout.CloseDrawers();
          lastMenuItem = e.MenuItem;
          // The selection is marked as handled after the drawer closes and the item is stored for
          // the next uncheck.
          e.Handled = true;
        };

        // Fills the badge once at set-up. Later values arrive through ViewModel_PropertyChanged.
        UpdateAmendmentsCount();
      }
    }

    private void UpdateAmendmentsCount()
    {
      string badgeCount = null;

      if (ViewModel != null)
      {
        badgeCount = ViewModel.AmendmentBadgeCount;
      }

      // Example: with no view model, an empty count or "0", the badge reads 0 in normal weight and
      // the tertiary color. A count of "3" is shown bold in the primary dark color. SetupNavDrawer
      // must already have found amendmentCountTextView.
      if (string.IsNullOrEmpty(badgeCount) || badgeCount == "0")
      {
        var colorInt = AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.bgr_tertiary_textfield);
        badgeCount = "0";
        amendmentCountTextView.SetTypeface(null, TypefaceStyle.Normal);
        amendmentCountTextView.SetTextColor(new Color(colorInt));
      }
      else
      {
        var colorInt = AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.singular_primaryDark);
        amendmentCountTextView.SetTypeface(null, TypefaceStyle.Bold);
        amendmentCountTextView.SetTextColor(new Color(colorInt));
      }

      amendmentCountTextView.Text = badgeCount;
    }

    private void SelectDrawerItem(IMenuItem menuItem)
    {
      switch (menuItem.ItemId)
      {
        case Resource.Id.nav_calendar:
          ViewModel.ShowCalendar();
          break;
        case Resource.Id.nav_amendment:
          ViewModel.ShowAmendments();
          break;
        case Resource.Id.nav_settings:
          ViewModel.ShowSettings();
          break;
        case Resource.Id.nav_logout:
          ViewModel.Logout();
          break;
        case Resource.Id.nav_login:
          ViewModel.ShowLogin();
          break;
        case Resource.Id.nav_home:
          ViewModel.ShowMonthOverview();
          break;
        default:
          // Unknown item ids fall back to the calendar screen.
          ViewModel.ShowCalendar();
          break;
      }
      var platformTasksService = MvvmCross.Mvx.IoCProvider.Resolve<Selnotor.DataModels.Services.IPlatformTasksService>();
      // The soft keyboard is hidden after every selection, whatever the item.
      platformTasksService.HideSoftKeyboard();
    }

    private void UpdateNavMenu()
    {
      // Clears the previous check first, so a fragment with no matching item below leaves nothing
      // checked.
      if (lastMenuItem != null)
      {
        lastMenuItem.SetChecked(false);
        lastMenuItem = null;
      }

      // The lookup is retried here, and the method stops if the navigation view still cannot be
      // found.
      if (navigationView is null)
      {
        SetupNavDrawer();
      }

      if (navigationView is null)
      {
        return;
      }

      // When logged in, the logged-in-only group and Logout are shown and Login is hidden;
      // otherwise the reverse.
      if (ViewModel.ShowLoggedinParts)
      {
        navigationView.Menu.SetGroupVisible(Resource.Id.group_navBarLoggedInOnly, true);
        navigationView.Menu.FindItem(Resource.Id.nav_logout).SetVisible(true);
        navigationView.Menu.FindItem(Resource.Id.nav_login).SetVisible(false);
      }
      else
      {
        navigationView.Menu.SetGroupVisible(Resource.Id.group_navBarLoggedInOnly, false);
        navigationView.Menu.FindItem(Resource.Id.nav_logout).SetVisible(false);
        navigationView.Menu.FindItem(Resource.Id.nav_login).SetVisible(true);
      }

      // The checked item follows the first visible fragment; for example, a visible
      // CalendarFragment checks nav_calendar.
      var fragment = GetVisibleFragment();
      switch (fragment)
      {
        case AmendmentsFragment _:
          lastMenuItem = navigationView.Menu.FindItem(Resource.Id.nav_amendment);
          lastMenuItem.SetChecked(true);
          break;
        case CalendarFragment _:
          lastMenuItem = navigationView.Menu.FindItem(Resource.Id.nav_calendar);
          lastMenuItem.SetChecked(true);
          break;
        case MonthOverviewFragment _:
          lastMenuItem = navigationView.Menu.FindItem(Resource.Id.nav_home);
          lastMenuItem.SetChecked(true);
          break;
        default:
          return;
      }
    }

    public AndroidX.Fragment.App.Fragment GetVisibleFragment()
    {
      // Returns the first non-null visible fragment in the manager's list order, or null when
      // there is none.
      var fragments = SupportFragmentManager.Fragments;

      if (fragments is not null)
      {
        foreach (var fragment in fragments)
        {
          if (fragment is not null && fragment.IsVisible)
          {
            return fragment;
          }
        }
      }

      return null;
    }

    public void HideSoftKeyboard()
    {
      // With nothing focused there is no window token to hide the keyboard from, so nothing is
      // done.
      if (CurrentFocus == null)
      {
        return;
      }

      var inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
      inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
      CurrentFocus.ClearFocus();
    }
  }
}
