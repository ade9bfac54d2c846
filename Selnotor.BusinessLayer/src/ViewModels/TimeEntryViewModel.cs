namespace Selnotor.BusinessLayer.ViewModels
{
    using MvvmCross.ViewModels;
    using System;
    using System.Collections.Generic;
    using Selnotor.BusinessLayer.MvxAddons;
    using Selnotor.DataModels.Models;
    using Selnotor.Shared.Contracts.Abstractions.Models;
    using Selnotor.Shared.Core;
    using Selnotor.Shared.Core.Extensions;
    using Selnotor.Shared.Core.Extensions.Models;

    /// <summary>
    /// View-Model for a single time entry.
    /// </summary>
    public sealed class TimeEntryViewModel : MvxViewModel
    {
        /// <summary>
        /// The default DateTime here means no day was selected, and the time properties then show
        /// plain clock times.
        /// </summary>
        private readonly DateTime selectedDate;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeEntryViewModel" /> class.
        /// </summary>
        /// <param name="entry">
        /// The entry.
        /// </param>
        public TimeEntryViewModel(TimeEntry entry)
        {
            this.TimeEntry = entry;
            // Leaves the selected date at its default, switching off the per-day labels below.
            this.selectedDate = new DateTime();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeEntryViewModel" /> class.
        /// </summary>
        /// <param name="entry">
        /// The entry.
        /// </param>
        /// <param name="selectedDate">
        /// The selected date.
        /// </param>
        public TimeEntryViewModel(TimeEntry entry, DateTime selectedDate)
        {
            this.TimeEntry = entry;
            this.selectedDate = selectedDate;
        }

        /// <summary>
        /// Gets the selected date.
        /// </summary>
        /// <value>The selected date.</value>
        public DateTime SelectedDate => this.selectedDate;

        /// <summary>
        /// Gets the time entry.
        /// </summary>
        /// <value>
        /// The time entry.
        /// </value>
        public TimeEntry TimeEntry { get; }

        /// <summary>
        /// Gets the TE title.
        /// </summary>
        /// <value>The title.</value>
        public string Title => this.GenerateName();

        /// <summary>
        /// Gets a value indicating whether TE is synced with server.
        /// </summary>
        /// <value><c>true</c> if synced; otherwise, <c>false</c>.</value>
        public bool Synced => this.TimeEntry.LastSynchronized.HasValue && this.TimeEntry.LastModified < this.TimeEntry.LastSynchronized.Value.AddMilliseconds(500);

        /// <summary>
        /// Gets the last modified.
        /// </summary>
        /// <value>The last modified.</value>
        public string LastModified => this.TimeEntry.LastModified.ToString("o");

        /// <summary>
        /// Gets the last synchronized.
        /// </summary>
        /// <value>The last synchronized.</value>
        public string LastSynchronized => this.TimeEntry.LastSynchronized.HasValue ? this.TimeEntry.LastSynchronized.Value.ToString("o") : "not synced";

        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public string StartTime
        {
            get
            {
                var time = this.TimeEntry.StartTime.ToString("t");

                if (this.SelectedDate == default)
                {
                    return time;
                }

                // An entry that starts before and ends after the selected day spans it entirely,
                // so no clock time applies.
                if (this.TimeEntry.StartTime.Date < this.SelectedDate.Date && this.TimeEntry.EndTime.Date > this.SelectedDate.Date)
                {
                    return "ALL_DAY";
                }

                // Started on an earlier day but ends on the selected one, so the row shows only
                // where it ends.
                if (this.TimeEntry.StartTime.Date < this.SelectedDate.Date)
                {
                    return "END";
                }

                return time;
            }
        }

        /// <summary>
        /// Gets the end time.
        /// </summary>
        /// <value>The end time.</value>
        public string EndTime
        {
            get
            {
                var time = this.TimeEntry.EndTime.ToString("t");

                if (this.SelectedDate == default)
                {
                    return time;
                }

                // Across the whole day there is no end on the selected day to show.
                if (this.TimeEntry.StartTime.Date < this.SelectedDate.Date && this.TimeEntry.EndTime.Date > this.SelectedDate.Date)
                {
                    return string.Empty;
                }

                // Ending on a later day means the end lies outside the selected day, so it is left
                // blank.
                if (this.TimeEntry.EndTime.Date > this.SelectedDate.Date)
                {
                    return string.Empty;
                }

                return time;
            }
        }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <value>The color.</value>
        public System.Drawing.Color Color => this.TimeEntry.Type.IsProductive ? ThemeColors.SuccessColor : ThemeColors.DangerColor;

        /// <summary>
        /// Gets the cost center.
        /// </summary>
        /// <value>The cost center.</value>
        public string Costcenter => this.TimeEntry.Costcenter?.Name;

        /// <summary>
        /// Gets the cost center.
        /// </summary>
        /// <value>The cost center.</value>
        public string SubCostcenter => this.TimeEntry.SubCostcenter?.Name;

        /// <summary>
        /// Gets the company.
        /// </summary>
        /// <value>The company.</value>
        public string Company => this.TimeEntry.Job?.Company?.Name;

        /// <summary>
        /// Gets the type of the <see cref="TimeEntry"/>.
        /// </summary>
        /// <value>The type description.</value>
        public string Type => this.TimeEntry.Type.Description;

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>
        /// The duration.
        /// </value>
        public string Duration => this.TimeEntry.Type.IsProductive
            ? TimeSpan.FromHours((double)this.TimeEntry.Duration).ToString(@"hh\:mm")
            : TimeSpan.FromHours(
                    (double)this.TimeEntry.TotalDuration<IList<WorkingTime>, ClockInOut, IList<Holiday>>(this.TimeEntry.Job.WorkingTimeModel.WorkingTimes, this.TimeEntry.Job.HolidayCalendar?.Holidays, this.TimeEntry.Type.IsProductive, this.SelectedDate).Item1
                         )
                         .ToString(@"hh\:mm");

        /// <summary>
        /// Generates the name.
        /// </summary>
        /// <returns>A string.</returns>
        private string GenerateName()
        {
            if (this.TimeEntry.Job?.Company != null)
            {
                // A company, when present, leads the title with the type in brackets, for example
                // "Acme (Holiday)".
                return this.TimeEntry.Job.Company.Name + " (" + this.TimeEntry.Type.Description + ")";
            }

            return this.TimeEntry.Type.Description ?? "";
        }

        #region Overrides of Object

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        /// <returns>
        /// A value.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            // Equality and the hash both come from the wrapped entry, so two wrappers of equal
            // entries count as one item in lists and sets.
            return this.TimeEntry.Equals(((TimeEntryViewModel)obj).TimeEntry);
        }

        /// <summary>
        /// Returns the hash code.
        /// </summary>
        /// <returns>
        /// A value.
        /// </returns>
        public override int GetHashCode()
        {
            return this.TimeEntry.GetHashCode();
        }

        #endregion
    }
}
