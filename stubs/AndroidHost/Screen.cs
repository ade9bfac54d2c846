// Stand-in for the phone's display: the top activity, its views, menus and the open dialog, the
// toasts shown since the last look, notifications, downloads and what the app asked the phone for,
// written as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android;
using Android.App;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Com.Telerik.Widget.Calendar;
using Google.Android.Material.Navigation;
using MvvmCross.Platforms.Android.Binding.Views;

namespace AndroidHost
{
    public static class Screen
    {
        private static int toastsSeen;

        public static string Show(Phone phone)
        {
            var text = new StringBuilder();
            var top = phone.Top;
            if (top == null) text.AppendLine("(no activity: the app is closed)");
            else
            {
                var title = (top as AndroidX.AppCompat.App.AppCompatActivity)?.SupportActionBar?.Title ?? top.Title;
                text.AppendLine($"activity {top.GetType().Name} \"{title}\"");
                View(text, top.ContentView, 1);
                Menu(text, "menu", top.OptionsMenu);
                foreach (var drawer in Phone.Views(top.ContentView).OfType<NavigationView>()) Menu(text, "drawer menu", drawer.Menu);
            }

            switch (phone.OpenDialog)
            {
                case DatePickerDialog date:
                    text.AppendLine($"date picker {date.DatePicker.Year:0000}-{date.DatePicker.Month + 1:00}-{date.DatePicker.DayOfMonth:00}");
                    break;
                case TimePickerDialog time:
                    text.AppendLine($"time picker {time.TimePicker.Hour:00}:{time.TimePicker.Minute:00}");
                    break;
                case ProgressDialog progress:
                    text.AppendLine($"progress \"{progress.Message}\"" + (progress.Indeterminate ? "" : $" {progress.Progress}/{progress.Max}"));
                    break;
                case AlertDialog dialog:
                    text.AppendLine($"dialog \"{dialog.Title}\" \"{dialog.Message}\" " + string.Join(" ", dialog.Buttons.Values.Select(b => "[" + b + "]")));
                    View(text, dialog.View, 1);
                    break;
            }

            if (phone.PictureRequest != null) text.AppendLine((phone.PictureRequest.Action == Android.Provider.MediaStore.ActionImageCapture ? "camera" : "gallery") + " waits for a picture");
            lock (Host.Toasts)
            {
                foreach (var toast in Host.Toasts.Skip(toastsSeen)) text.AppendLine($"toast \"{toast}\"");
                toastsSeen = Host.Toasts.Count;
            }

            lock (Host.Notifications)
                foreach (var notification in Host.Notifications)
                    text.AppendLine($"notification {notification.Key} \"{notification.Value.Title}\" \"{notification.Value.Text}\"");
            lock (Host.Downloads)
                foreach (var download in Host.Downloads) text.AppendLine("download " + download);
            foreach (var opened in phone.Opened) text.AppendLine("opened " + opened);
            return text.ToString();
        }

        /// <summary>Views with an id (else content description) or a text, indented by depth; a hidden view without its content; a list with its items (* the selected one).</summary>
        private static void View(StringBuilder text, View view, int depth)
        {
            if (view == null) return;
            var label = (view as TextView)?.Text;
            var shown = view.Id != Android.Views.View.NoId || !string.IsNullOrEmpty(label) || view.ContentDescription != null;
            if (shown)
            {
                text.Append(' ', depth * 2).Append(Name("id", view.Id) ?? view.ContentDescription ?? "-").Append(' ').Append(view.GetType().Name);
                if (view is TextView) text.Append($" \"{label}\"");
                if (view is CompoundButton button) text.Append(button.Checked ? " [x]" : " [ ]");
                if (view is RadCalendarView calendar)
                    text.Append($" {calendar.DisplayMode} {Day(calendar.DisplayDate)}" + string.Concat(calendar.SelectedDates.Select(d => " selected " + Day(d.LongValue()))));
                if (view is TextView { Text: "", Hint: not null } hinted) text.Append($" hint \"{hinted.Hint}\"");
                if (view is Google.Android.Material.TextField.TextInputLayout { Error: not null } field) text.Append($" error \"{field.Error}\"");
                if (!view.Enabled) text.Append(" disabled");
                if (view.Visibility != ViewStates.Visible) text.Append(' ').Append(view.Visibility.ToString().ToLowerInvariant());
                text.AppendLine();
                if (view is RadCalendarView shownCalendar && view.Visibility == ViewStates.Visible) Calendar(text, shownCalendar, depth + 1);
            }

            if (view.Visibility != ViewStates.Visible || view is not ViewGroup group) return;
            var list = view is AdapterView || view is AndroidX.RecyclerView.Widget.RecyclerView;
            var selected = view is MvxSpinner spinner ? spinner.Adapter.Items.IndexOf(spinner.SelectedItem) : -1;
            for (var i = 0; i < group.ChildCount; i++)
            {
                if (list)
                    text.Append(' ', depth * 2 + 2).AppendLine($"{(i == selected ? "*" : "")}[{i}] " + string.Join(" | ", Phone.Views(group.GetChildAt(i)).Where(v => v.Visibility == ViewStates.Visible).Select(Item).Where(t => t != null)));
                else View(text, group.GetChildAt(i), shown ? depth + 1 : depth);
            }
        }

        /// <summary>What a list item shows: its texts, and its pictures by size.</summary>
        private static string Item(View view) => view is TextView label ? label.Text : view is ImageView { Bitmap: { } bitmap } ? $"image {bitmap.Width}x{bitmap.Height}" : null;

        /// <summary>The displayed period's dates by the text colour the calendar draws them in, then its events.</summary>
        private static void Calendar(StringBuilder text, RadCalendarView calendar, int depth)
        {
            var cells = calendar.Cells;
            foreach (var colour in cells.Where(c => c.TextColor != 0).GroupBy(c => c.TextColor))
                text.Append(' ', depth * 2).AppendLine($"text #{colour.Key & 0xFFFFFF:X6}: " + string.Join(" ", colour.Select(c => Day(c.Date))));
            var (from, to) = (cells.First().Date, cells.Last().Date + 86400000);
            foreach (var e in calendar.EventAdapter.Events?.Where(e => e.StartDate < to && e.EndDate >= from) ?? Enumerable.Empty<Com.Telerik.Widget.Calendar.Events.Event>())
                text.Append(' ', depth * 2).AppendLine($"event {Day(e.StartDate)} {Time(e.StartDate)}-{Time(e.EndDate)} \"{e.Title}\"");
        }

        private static string Time(long milliseconds) => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).ToString("HH:mm");

        private static void Menu(StringBuilder text, string kind, IMenu menu)
        {
            var items = Enumerable.Range(0, menu?.Size() ?? 0).Select(i => menu.GetItem(i)).Where(i => i.IsVisible).ToList();
            if (items.Count > 0) text.AppendLine(kind + ": " + string.Join(", ", items.Select(i => $"{Name("id", i.ItemId)} \"{i.TitleFormatted}\"" + (i.ActionView is TextView badge ? $" ({badge.Text})" : ""))));
        }

        private static string Day(long milliseconds) => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).ToString("yyyy-MM-dd");

        private static string Name(string type, int id)
        {
            try
            {
                return id == Android.Views.View.NoId ? null : Resources.App.GetResourceEntryName(type, id);
            }
            catch (Resources.NotFoundException)
            {
                return $"0x{id:x}";
            }
        }
    }
}
