/*
 * A Telerik calendar Event that also holds the TimeEntry it was built from, so code handling a
 * calendar event can reach the entry. The IntPtr constructor is the Xamarin binding form for
 * wrapping an existing Java object.
 */
using System;
using Com.Telerik.Widget.Calendar.Events;
using Selnotor.DataModels.Models;

namespace Selnotor.Client.Android.Fragments.Calendar
{
    public sealed class TimeEntryEvent : Event
    {
        public TimeEntryEvent(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public TimeEntryEvent(string p0, long p1, long p2) : base(p0, p1, p2)
        {
        }

        public TimeEntry TimeEntry { get; set; }
    }
}
