/*
 * Presents the proposed values of an Amendment for display. Dates, times, type, cost centers and
 * the productivity color come from the amendment's own fields. Company and the working-time model
 * used for the duration come from the time entry it amends. AmendmentOriginalViewModel shows the
 * same fields for the unchanged entry.
 */
using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Selnotor.BusinessLayer.MvxAddons;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Contracts.Abstractions.Models;
using Selnotor.Shared.Core.Extensions.Models;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class AmendmentNewViewModel : MvxViewModel
    {
        public AmendmentNewViewModel(Amendment entry)
        {
            Amendment = entry;
        }

        private Amendment Amendment { get; }
        public string StartDate => Amendment.StartTime.ToString("d");

        public string EndDate
        {
            get
            {
                // Empty when start and end fall on the same day, so only multi-day amendments show
                // an end date.
                if (Amendment.StartTime.Date == Amendment.EndTime.Date)
                {
                    return string.Empty;
                }

                return Amendment.EndTime.ToString("d");
            }
        }

        public string StartTime => Amendment.StartTime.ToString("t");

        public string EndTime => Amendment.EndTime.ToString("t");

        public System.Drawing.Color Color => Amendment.TimeEntryType.IsProductive
            ? ThemeColors.SuccessColor
            : ThemeColors.DangerColor;

        /// <summary>
        /// Productive types show the cost-center name; non-productive ones show the type
        /// description instead.
        /// </summary>
        public string Costcenter =>
            Amendment.TimeEntryType.IsProductive
                ? Amendment.Costcenter?.Name
                : Amendment.TimeEntryType.Description;

        public string SubCostcenter => Amendment.SubCostcenter?.Name;
        public string Company => Amendment.TimeEntry.Job?.Company?.Name;
        public string Type => Amendment.TimeEntryType.Description;

        /// <summary>
        /// The amendment itself is measured, using the working times of the amended entry's job,
        /// which must therefore be set. The first tuple item is formatted as hours and minutes.
        /// </summary>
        public string Duration =>
            TimeEntryExtensions.Duration<IList<WorkingTime>, ClockInOut, IList<IHoliday>>(
                    Amendment,
                    Amendment.TimeEntry.Job.WorkingTimeModel.WorkingTimes,
                    null,
                    Amendment.TimeEntry.Type.IsProductive,
                    default(DateTime))
                .Item1.ToString(@"hh\:mm");
    }
}
