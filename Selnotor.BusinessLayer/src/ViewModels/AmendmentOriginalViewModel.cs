/*
 * Keeps only the time entry an Amendment refers to and derives display strings and a color from
 * it. These are in the same shape as AmendmentNewViewModel shows for the amendment's proposed
 * values, so both can be laid out alike.
 */
using System;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Selnotor.BusinessLayer.MvxAddons;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Core.Extensions.Models;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class AmendmentOriginalViewModel : MvxViewModel
    {
        public AmendmentOriginalViewModel(Amendment entry)
        {
            TimeEntry = entry.TimeEntry;
        }

        private TimeEntry TimeEntry { get; }
        public string StartDate => TimeEntry.StartTime.ToString("d");

        public string EndDate
        {
            get
            {
                // Empty for single-day entries, so the end date appears only when the entry
                // crosses midnight.
                if (TimeEntry.StartTime.Date == TimeEntry.EndTime.Date)
                {
                    return string.Empty;
                }

                return TimeEntry.EndTime.ToString("d");
            }
        }

        public string StartTime => TimeEntry.StartTime.ToString("t");

        public string EndTime => TimeEntry.EndTime.ToString("t");

        public System.Drawing.Color Color => TimeEntry.Type.IsProductive
            ? ThemeColors.SuccessColor
            : ThemeColors.DangerColor;

        /// <summary>
        /// Non-productive types show the type description in place of a cost center.
        /// </summary>
        public string Costcenter =>
                TimeEntry.Type.IsProductive
            ? TimeEntry.Costcenter?.Name
            : TimeEntry.Type.Description;

        public string SubCostcenter => TimeEntry.SubCostcenter?.Name;
        public string Company => TimeEntry.Job?.Company?.Name;
        public string Type => TimeEntry.Type.Description;
        /// <summary>
        /// The stored duration is read as decimal hours, added to today's midnight, and its time of
        /// day is formatted, so 7.5 becomes 07:30.
        /// </summary>
        public string Duration => DateTime.Now.Date.AddHours((double)TimeEntry.Duration).TimeOfDay.ToString(@"hh\:mm");
    }
}
