/*
 * Shows a calendar screen whose Telerik RadCalendarView and CalendarViewModel are kept in step in
 * both directions. View-model PropertyChanged events push the selected date, displayed date and
 * view mode into the calendar, and the calendar's display-date, selection and display-mode events
 * write the matching values back. The calendar view is created in OnCreateView, so the view-model
 * handler ignores changes until then, and OnResume resyncs the display mode. DrawerFragmentBase
 * supplies the shared plumbing: it inflates the bound layout, installs the fragment's toolbar as
 * the support action bar and wires a drawer toggle into the host activity's drawer layout.
 */
using System;
using System.Linq;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Clans.Fab;
using Com.Telerik.Android.Common;
using Com.Telerik.Widget.Calendar;
using Java.Lang;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.Client.Android.Fragments.Calendar;
using Selnotor.Client.Android.TelerikAddons;
using Selnotor.Client.Android.Utils;
using ContextCompat = AndroidX.Core.Content.ContextCompat;

namespace Selnotor.Client.Android.Fragments
{
    /// <summary>
    /// The fragment is shown inside the content_frame container of the screen hosting
    /// DrawerViewModel.
    /// </summary>
    [MvxFragmentPresentation(typeof(DrawerViewModel), Resource.Id.content_frame, false)]
    [Register("CalendarFragment")]
    public sealed class CalendarFragment : DrawerFragmentBase<CalendarViewModel>
    {
        /// <summary>
        /// The menu is collapsed without animation on both resume and pause.
        /// </summary>
        private FloatingActionMenu fab;
        /// <summary>
        /// The three menu items stay null until OnCreateOptionsMenu runs, which is why most uses go
        /// through the null-conditional operator.
        /// </summary>
        private IMenuItem actionMonthView;
        private IMenuItem actionToday;
        private IMenuItem actionWeekView;
        /// <summary>
        /// Null until OnCreateView assigns it; the view-model handler checks this before touching
        /// the calendar.
        /// </summary>
        private RadCalendarView calendarView;
        private MvvmCross.DroidX.RecyclerView.MvxRecyclerView recyclerView;
        private View rootView;

        /// <summary>
        /// These names are resolved once from expressions in OnViewModelSet, and the
        /// PropertyChanged handler compares them against args.PropertyName.
        /// </summary>
        private string vmPropertyNameDisplayDate;
        private string vmPropertyNameSelectedDate;
        private string vmPropertyNameViewMode;


        /// <summary>
        /// Inflated with bindings by DrawerFragmentBase.OnCreateView.
        /// </summary>
        protected override int Layout => Resource.Layout.fragment_calendar;

        /// <summary>
        /// Looked up by DrawerFragmentBase.OnViewCreated to install the support action bar.
        /// </summary>
        protected override int ToolbarId => Resource.Id.calendar_fragment_toolbar;

        /// <summary>
        /// Resolves the watched property names and subscribes the handler that pushes view-model
        /// changes into the calendar widget.
        /// </summary>
        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            vmPropertyNameSelectedDate = ViewModel.GetPropertyNameFromExpression(() => ViewModel.SelectedDate);
            vmPropertyNameDisplayDate = ViewModel.GetPropertyNameFromExpression(() => ViewModel.DisplayedDate);
            vmPropertyNameViewMode = ViewModel.GetPropertyNameFromExpression(() => ViewModel.ViewMode);

            ViewModel.PropertyChanged += (sender, args) =>
            {
                // A change raised before OnCreateView is not applied here; OnResume later restores
                // the title and display mode.
                if (calendarView == null)
                {
                    return;
                }

                if (args.PropertyName == vmPropertyNameSelectedDate)
                {
                    // The date is converted to UTC before the Unix-time conversion. The selection
                    // is cleared first so the calendar only ever holds this one date, matching
                    // Single selection mode.
                    long time = AndroidUtils.ToUnixTime(ViewModel.SelectedDate.ToUniversalTime());
                    calendarView.SelectedDates.Clear();
                    calendarView.SelectedDates.Add(new Long(time));
                }
                else if (args.PropertyName == vmPropertyNameDisplayDate)
                {
                    long time = AndroidUtils.ToUnixTime(ViewModel.DisplayedDate.ToUniversalTime());
                    calendarView.DisplayDate = time;

                    // The "Y" format gives the culture's year-month pattern, so the title shows a
                    // month name and year rather than a full date.
                    SetTitle(ViewModel.DisplayedDate.ToString("Y"));
                }
                else if (args.PropertyName == vmPropertyNameViewMode)
                {
                    // Maps the view-model enum onto the Telerik display mode with animation; any
                    // value outside the three known modes throws.
                    switch (ViewModel.ViewMode)
                    {
                        case CalendarViewMode.Month:
                            calendarView.ChangeDisplayMode(CalendarDisplayMode.Month, true);
                            break;
                        case CalendarViewMode.Week:
                            calendarView.ChangeDisplayMode(CalendarDisplayMode.Week, true);
                            break;
                        case CalendarViewMode.Year:
                            calendarView.ChangeDisplayMode(CalendarDisplayMode.Year, true);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            };
        }

        /// <summary>
        /// Refreshes the title from the view model and corrects any mismatch between the view
        /// model's mode and the calendar's mode that arose while the fragment was not resumed.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            SetTitle(ViewModel.DisplayedDate.ToString("Y"));
            fab?.Close(false);

            ResyncCalendarViewIfNeeded();
        }

        public override void OnPause()
        {
            base.OnPause();
            fab?.Close(false);
        }

        /// <summary>
        /// Setting HasOptionsMenu makes Android call OnCreateOptionsMenu and OnOptionsItemSelected
        /// for this fragment.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base class inflates Layout through the binding inflater, so the views looked up
            // below already carry their bindings.
            rootView = base.OnCreateView(inflater, container, savedInstanceState);

            fab = rootView.FindViewById<FloatingActionMenu>(Resource.Id.fab_calendar_menu);
            recyclerView = rootView.FindViewById<MvvmCross.DroidX.RecyclerView.MvxRecyclerView>(Resource.Id.calendar_recycler_view);
            // The selector picks a per-item layout for the time entries shown in the list under
            // the calendar.
            recyclerView.Adapter.ItemTemplateSelector = new CalendarTimeEntryTemplateSelector();

            calendarView = rootView.FindViewById<RadCalendarView>(Resource.Id.calendarView);

            calendarView.SelectionMode = CalendarSelectionMode.Single;
            calendarView.EventsDisplayMode = Com.Telerik.Widget.Calendar.Events.EventsDisplayMode.Normal;
            calendarView.WeekNumbersDisplayMode = WeekNumbersDisplayMode.Inline;
            calendarView.ScrollMode = ScrollMode.Sticky;
            calendarView.ShowTitle = false;
            // The navigable range spans one year either side of the moment the view is created,
            // and is not recomputed afterwards.
            calendarView.MinDate = AndroidUtils.ToUnixTime(DateTime.Now.AddYears(-1));
            calendarView.MaxDate = AndroidUtils.ToUnixTime(DateTime.Now.AddYears(1));
            calendarView.EventAdapter.Renderer.EventRenderMode = Com.Telerik.Widget.Calendar.Events.EventRenderMode.Shape;
            // Must run after calendarView is assigned, because the styles and customization rule
            // are attached to that field.
            SetCalendarFilters();

            // Binds the view model's time entries to the calendar's event adapter; the converter
            // turns them into calendar events using the fragment's Context.
            this.CreateBindingSet<CalendarFragment, CalendarViewModel>()
                .Bind(calendarView.EventAdapter)
                .For(v => v.Events)
                .To(vm => vm.TimeEntries)
                .WithConversion(new TimeEntriesToEventsConverter(this.Context))
                .Apply();

            // args.P1 carries the new display date as Unix time; writing it to the view model lets
            // the PropertyChanged handler update the title when the view model raises that change.
            calendarView.DisplayDateChanged += (sender, args) =>
            {
                DateTime dateTime = AndroidUtils.FromUnixTime(args.P1);

                this.ViewModel.DisplayedDate = dateTime;
            };

            calendarView.SelectedDatesChanged += (sender, args) =>
            {
                // Selection mode is Single, so only the first added date matters; a change that
                // only removed dates leaves the view model's date as it is.
                Number time = args.P0.DatesAdded().FirstOrDefault();
                // An empty DatesAdded gives null here, for example when the only change was a
                // deselection.
                if (time == null)
                {
                    return;
                }

                DateTime dateTime = AndroidUtils.FromUnixTime(time.LongValue());

                this.ViewModel.SelectedDate = dateTime;

                // Tapping a date always switches to week view.
                ViewModel.ViewMode = CalendarViewMode.Week;
            };

            // args.P1 is the display mode the calendar has switched to, whether by gesture or by
            // ChangeDisplayMode.
            calendarView.DisplayModeChanged += (sender, args) =>
            {
                // The widget can raise this before a view model is attached.
                if( this.ViewModel == null)
                {
                    return;
                }

                if (args.P1 == CalendarDisplayMode.Week)
                {
                    ViewModel.ViewMode = CalendarViewMode.Week;
                }
                else if (args.P1 == CalendarDisplayMode.Month)
                {
                    // Entering month view copies the calendar's own display date into the view
                    // model first, so the title and DisplayedDate follow the month actually shown.
                    DateTime dateTime = AndroidUtils.FromUnixTime(calendarView.DisplayDate);
                    ViewModel.DisplayedDate = dateTime;
                    ViewModel.ViewMode = CalendarViewMode.Month;
                }
                else if (args.P1 == CalendarDisplayMode.Year)
                {
                    ViewModel.ViewMode = CalendarViewMode.Year;
                }

                // The month action appears in any mode except Month, and the week action only in
                // Month. For example, Year mode shows the month action and hides the week action.
                actionMonthView?.SetVisible(ViewModel.ViewMode != CalendarViewMode.Month);
                actionWeekView?.SetVisible(ViewModel.ViewMode == CalendarViewMode.Month);
            };

            return rootView;
        }


        /// <summary>
        /// Repeats the visibility rule from DisplayModeChanged, because the menu can be created
        /// after the mode has already changed.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            inflater.Inflate(Resource.Menu.calendar, menu);

            actionMonthView = menu.FindItem(Resource.Id.action_month_view);
            actionWeekView = menu.FindItem(Resource.Id.action_week_view);
            actionToday = menu.FindItem(Resource.Id.action_today);

            // Without a view model the menu defaults to the month-view state: the week action is
            // shown and the month action hidden.
            if (ViewModel != null)
            {
                actionMonthView?.SetVisible(ViewModel.ViewMode != CalendarViewMode.Month);
                actionWeekView?.SetVisible(ViewModel.ViewMode == CalendarViewMode.Month);
            }
            else
            {
                actionMonthView.SetVisible(false);
                actionWeekView.SetVisible(true);
            }

            // The Today icon shows the current day of the month.
            actionToday.SetIcon(GetTodayIcon());
        }



        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returning true consumes the click, so it is not passed on to the base class during a
            // layout pass.
            if( this.IsInLayout)
            {
                // Don't switch calendar mode while layouting
                return true;
            }

            switch (item.ItemId)
            {
                case Resource.Id.action_today:
                    // Setting both properties moves the visible range to today and selects today.
                    ViewModel.DisplayedDate = DateTime.Now;
                    ViewModel.SelectedDate = DateTime.Now;
                    return true;
                case Resource.Id.action_week_view:
                    // The resync runs first because assigning a ViewMode equal to the current
                    // value may raise no change. Without it, a calendar that has drifted to
                    // another mode would stay there.
                    ResyncCalendarViewIfNeeded();
                    ViewModel.ViewMode = CalendarViewMode.Week;
                    return true;
                case Resource.Id.action_month_view:
                    ResyncCalendarViewIfNeeded();
                    ViewModel.ViewMode = CalendarViewMode.Month;
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Builds the colour and size values once; the customization closure and cell styles
        /// capture these locals.
        /// </summary>
        private void SetCalendarFilters()
        {
            Integer calendarDateHighlightColorInt = AndroidUtils.ColorFrom(Resource.Color.calendar_highlight, this.Context);
            Integer calendarTextHighlightColorInt = AndroidUtils.ColorFrom(Resource.Color.calendar_highlight_text, this.Context);
            Integer calendarSelectedColorInt = AndroidUtils.ColorFrom(Resource.Color.calendar_highlight_text, this.Context);
            Integer calendarSelectedTextColorInt = AndroidUtils.ColorFrom(Resource.Color.calendar_selected, this.Context);
            Integer calendarSelectedTextTodayColorInt = AndroidUtils.ColorFrom(Resource.Color.colorPrimary, this.Context);
            Integer calendarWeekNumberColorInt = AndroidUtils.ColorFrom(Resource.Color.txt_color_secondary_action, this.Context);
            int calendarTextInt = ContextCompat.GetColor(this.Context, Resource.Color.black);
            int calendarWeekendBackgroundColorInt = ContextCompat.GetColor(this.Context, Resource.Color.md_grey_100);
            Integer calendarTransparentColorInt = AndroidUtils.ColorFrom(global::Android.Graphics.Color.Transparent);
            int calendarTextHoliday = ContextCompat.GetColor(this.Context, Resource.Color.calendar_holiday);
            Float calendarDateHighlightWidthPxInt = AndroidUtils.DpiToPixelFloat(1.5f, this.Context);

            // Runs for every cell the calendar draws, but only date cells are customized. Weekends
            // get a grey background; holiday text colour takes precedence, and otherwise only
            // weekday text is set to black.
            this.calendarView.CustomizationRule = new CalendarCellProcedure(cell =>
            {
                if (cell.CellType != CalendarCellType.Date)
                {
                    return;
                }

                if (cell.IsWeekend)
                {
                    cell.SetBackgroundColor(calendarWeekendBackgroundColorInt, calendarWeekendBackgroundColorInt);
                }

                // Converts the cell's milliseconds to a local calendar date at midnight, so
                // Contains only matches Holidays entries stored as date-only values.
                DateTime cellDate = cell.Date.FromMillisecondsUnixTimeToUtc().ToLocalTime().Date;

                if (this.ViewModel.Holidays != null && this.ViewModel.Holidays.Contains(cellDate))
                {
                    cell.SetTextColor(calendarTextHoliday, calendarTextHoliday);
                }
                else if (!cell.IsWeekend)
                {
                    cell.SetTextColor(calendarTextInt, calendarTextInt);
                }
            });

            // Today gets the highlight colour for both text and a border 1.5 dp wide, converted to
            // pixels for this device.
            this.calendarView.AddDayCellStyle(new CalendarDayCellStyle()
            {
                Filter = new CalendarDayCellFilter()
                {
                    IsToday = true,
                    CellType = CalendarCellType.Date,
                },
                TextColor = calendarDateHighlightColorInt,
                BorderColor = calendarDateHighlightColorInt,
                BorderWidth = calendarDateHighlightWidthPxInt
            });

            // Week numbers shown inline use the secondary-action text colour.
            this.calendarView.AddDayCellStyle(new CalendarDayCellStyle()
            {
                Filter = new CalendarDayCellFilter()
                {
                    CellType = CalendarCellType.WeekNumber
                },
                TextColor = calendarWeekNumberColorInt
            });

            // A selected date is filled with the week-number colour, and its transparent border
            // hides the today border when today is selected.
            this.calendarView.AddDayCellStyle(new CalendarDayCellStyle()
            {
                Filter = new CalendarDayCellFilter()
                {
                    IsSelected = true,
                    CellType = CalendarCellType.Date,
                },
                BackgroundColor = calendarWeekNumberColorInt,
                BorderColor = calendarTransparentColorInt
            });

            // A date that is both selected and today also matches this filter, which uses the
            // highlight background and primary-colour text.
            this.calendarView.AddDayCellStyle(new CalendarDayCellStyle()
            {
                Filter = new CalendarDayCellFilter()
                {
                    IsSelected = true,
                    IsToday = true,
                    CellType = CalendarCellType.Date,
                },
                BackgroundColor = calendarDateHighlightColorInt,
                TextColor = calendarSelectedTextTodayColorInt,
                BorderColor = calendarTransparentColorInt
            });

            // Month-name labels get their own text colour.
            this.calendarView.AddMonthCellStyle(new CalendarMonthCellStyle()
            {
                Filter = new CalendarMonthCellFilter()
                {
                    TextIsMonthName = true
                },
                TextColor = calendarSelectedColorInt
            });
        }

        /// <summary>
        /// Picks a drawable from the ic_today typed array by day of month minus one, so the 15th
        /// uses index 14. Index 0 is returned if the entry has no resource, and the array is
        /// recycled before returning.
        /// </summary>
        private int GetTodayIcon()
        {
            TypedArray icons = Resources.ObtainTypedArray(Resource.Array.ic_today);
            int todayDate = DateTime.Today.Day - 1;
            var icon = icons.GetResourceId(todayDate, 0);
            icons.Recycle();
            return icon;
        }

        /// <summary>
        /// Does nothing when the calendar already shows the view model's mode. Otherwise it
        /// switches without animation and requests a layout of the root view so the new mode's size
        /// is applied.
        /// </summary>
        private void ResyncCalendarViewIfNeeded()
        {
            if( (ViewModel.ViewMode == CalendarViewMode.Week && this.calendarView.DisplayMode == CalendarDisplayMode.Week) ||
                (ViewModel.ViewMode == CalendarViewMode.Month && this.calendarView.DisplayMode == CalendarDisplayMode.Month) ||
                (ViewModel.ViewMode == CalendarViewMode.Year && this.calendarView.DisplayMode == CalendarDisplayMode.Year) )
            {
               return;
            }

            switch(ViewModel.ViewMode)
            {
                case CalendarViewMode.Month:
                    this.calendarView.ChangeDisplayMode(CalendarDisplayMode.Month, false);
                    break;
                case CalendarViewMode.Week:
                    this.calendarView.ChangeDisplayMode(CalendarDisplayMode.Week, false);
                    break;
                case CalendarViewMode.Year:
                    this.calendarView.ChangeDisplayMode(CalendarDisplayMode.Year, false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            this.rootView.RequestLayout();
        }
    }

    /// <summary>
    /// Base for fragments shown in the drawer activity; a subclass supplies the layout and the
    /// toolbar id.
    /// </summary>
    public abstract class DrawerFragmentBase<TViewModel> : MvxFragment<TViewModel>
        where TViewModel : class, MvvmCross.ViewModels.IMvxViewModel
    {
        protected abstract int Layout { get; }

        protected abstract int ToolbarId { get; }

        /// <summary>
        /// Null when the host activity is not an MvxActivity.
        /// </summary>
        private MvvmCross.Platforms.Android.Views.MvxActivity MvxActivity => Activity as MvvmCross.Platforms.Android.Views.MvxActivity;

        private MvvmCross.Platforms.Android.Views.AppCompat.MvxActionBarDrawerToggle drawerToggle;

        /// <summary>
        /// Only usable after OnViewCreated has created drawerToggle, which requires both a toolbar
        /// and a support action bar.
        /// </summary>
        public bool DrawerIndicatorEnabled
        {
            get => drawerToggle.DrawerIndicatorEnabled;
            set => drawerToggle.DrawerIndicatorEnabled = value;
        }


        /// <summary>
        /// The base view is discarded; the returned view is the Layout inflated with MvvmCross
        /// bindings and no parent.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Sets the contentView of the Fragment to the given layout
            var view = this.BindingInflate(Layout, null);

            return view;
        }

        /// <summary>
        /// Installs the toolbar and drawer toggle. A layout without the toolbar, or an activity
        /// with no resulting action bar, leaves drawerToggle null.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var toolbar =  view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(ToolbarId);

            if(toolbar == null)
            {
                return;
            }

            MvxActivity.SetSupportActionBar(toolbar);

            var actionBar = MvxActivity.SupportActionBar;

            if (actionBar == null)
            {
                return;
            }

            actionBar.SetDisplayHomeAsUpEnabled(true);
            actionBar.SetDisplayShowTitleEnabled(true);

            // The host activity is cast to Views.DrawerView to reach its drawer layout, so hosting
            // the fragment anywhere else throws InvalidCastException.
            drawerToggle = new MvvmCross.Platforms.Android.Views.AppCompat.MvxActionBarDrawerToggle(Activity, ((Views.DrawerView)Activity).DrawerLayout, Resource.String.drawer_open, Resource.String.drawer_close);

            drawerToggle.DrawerOpened += (sender, e) =>
            {
                ((Views.DrawerView) Activity)?.HideSoftKeyboard();
            };

            ((Views.DrawerView)Activity).DrawerLayout.AddDrawerListener(drawerToggle);

            // The navigation button opens the drawer from the start edge while the drawer
            // indicator is on, and acts as Back when it is off.
            toolbar.SetNavigationOnClickListener(new XamarinAddons.Listeners.GenericClickListener(() =>
            {
                if (!drawerToggle.DrawerIndicatorEnabled)
                {
                    Activity.OnBackPressed();
                }
                else
                {
                    ((Views.DrawerView)Activity).DrawerLayout.OpenDrawer(AndroidX.Core.View.GravityCompat.Start);
                }
            }));

            // Set last because the setter dereferences drawerToggle, which is created above.
            DrawerIndicatorEnabled = true;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Syncs the toggle's indicator with whether the drawer is currently open.
            drawerToggle?.SyncState();
        }

        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            // The toggle is notified before the base handles the configuration change.
            drawerToggle?.OnConfigurationChanged(newConfig);
            base.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// Detaches and disposes the toggle and clears the support action bar, so the next fragment
        /// can install its own toolbar.
        /// </summary>
        public override void OnDestroyView()
        {
            ((Views.DrawerView)Activity).DrawerLayout.RemoveDrawerListener(drawerToggle);

            drawerToggle?.Dispose();
            MvxActivity?.SetSupportActionBar(null);
            base.OnDestroyView();
        }

        /// <summary>
        /// Sets the title on both the activity and its support action bar; does nothing while the
        /// fragment is detached.
        /// </summary>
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
        /// Replaces the icon of the given menu item with a tinted copy; a missing item or an item
        /// with no icon is left untouched.
        /// </summary>
        protected void ApplyActionBarTint(IMenu menu, int menuId)
        {
            IMenuItem item = menu.FindItem(menuId);
            var drawable = item?.Icon;

            if (drawable != null && item != null)
            {
                item.SetIcon(AndroidUtils.ApplyActionBarTint(this.Context, item.Icon));
            }
        }
    }
}
