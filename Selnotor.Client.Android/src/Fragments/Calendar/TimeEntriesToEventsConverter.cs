/*
 * Binding converter that turns a list of TimeEntry into Telerik calendar events. Each entry
 * becomes a timed TimeEntryEvent titled with its type description and spanning its start and end
 * as Unix times. Its colour depends on whether the type is productive, and it carries the entry
 * itself. A null list gives null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using AndroidX.Core.Content;
using Com.Telerik.Widget.Calendar.Events;
using Selnotor.Client.Android.Utils;
using Selnotor.DataModels.Models;

namespace Selnotor.Client.Android.Fragments.Calendar
{
    internal sealed class TimeEntriesToEventsConverter : MvvmCross.Converters.MvxValueConverter<List<TimeEntry>, IList<Event>>
    {
        /// <summary>
        /// Kept only to resolve colour resources in GetEventColor.
        /// </summary>
        private readonly Context context;
        public TimeEntriesToEventsConverter(Context context)
        {
            this.context = context;
        }

        protected override IList<Event> Convert(List<TimeEntry> value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            return value.Select(entry =>
            {
                // Both times go through ToUniversalTime before ToUnixTime; a DateTime of
                // unspecified kind is treated as local time there.
                Event nEvent = new TimeEntryEvent(entry.Type.Description,
                    entry.StartTime.ToUniversalTime().ToUnixTime(), entry.EndTime.ToUniversalTime().ToUnixTime())
                {
                    AllDay = false, 
                    EventColor = GetEventColor(entry),
                    TimeEntry = entry
                };
                return nEvent;
            }).ToList();
        }

        /// <summary>
        /// Productive types get timeentryProductiveColor and all others get
        /// timeentryNonProductiveColor, resolved as ints through the stored context.
        /// </summary>
        private int GetEventColor(TimeEntry timeEntry)
        {
            if (timeEntry.Type.IsProductive)
            {
                return ContextCompat.GetColor(context, Resource.Color.timeentryProductiveColor);
            }
            else
            {
                return ContextCompat.GetColor(context, Resource.Color.timeentryNonProductiveColor);
            }
        }
    }
}
