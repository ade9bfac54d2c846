/*
 * Wraps one Amendment for a list row and derives display values from the time entry it points to.
 * These are dates, platform-dependent time strings, a productivity color, cost-center, company and
 * type names, a duration and a title. Synced compares modification and synchronization times.
 * Equality and hash code defer to the wrapped Amendment, so two rows for equal amendments count as
 * the same item. The platform service comes from the IoC container because the constructor takes
 * only the Amendment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MvvmCross;
using MvvmCross.ViewModels;
using Selnotor.BusinessLayer.MvxAddons;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;
using Selnotor.Shared.Contracts.Abstractions.Models;
using Selnotor.Shared.Core.Extensions.Models;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class AmendmentListItemViewModel : MvxViewModel
    {
        private readonly IPlatformInformationService platformInformationService;

        public AmendmentListItemViewModel(Amendment entry)
        {
            platformInformationService = Mvx.IoCProvider.Resolve<IPlatformInformationService>();
            Amendment = entry;
            // A nested view model for the amendment's time entry is created once, here.
            TimeEntryVM = new TimeEntryViewModel(entry.TimeEntry);
        }

        public Amendment Amendment { get; }
        public TimeEntryViewModel TimeEntryVM { get; }

        public string Title => GenerateName();

        /// <summary>
        /// False when the amendment was never synchronized. Otherwise it is true if the last change
        /// came less than 500 ms after the last synchronization: 200 ms after counts as synced, 600
        /// ms after does not.
        /// </summary>
        public bool Synced
        {
            get
            {
                if (!Amendment.LastSynchronized.HasValue)
                {
                    return false;
                }

                return Amendment.LastModified < Amendment.LastSynchronized.Value.AddMilliseconds(500);
            }
        }

        public string StartDate => Amendment.TimeEntry.StartTime.ToString("d");

        /// <summary>
        /// Empty when the entry starts and ends on the same day, so only entries spanning days show
        /// an end date.
        /// </summary>
        public string EndDate
        {
            get
            {
                if (Amendment.TimeEntry.StartTime.Date == Amendment.TimeEntry.EndTime.Date)
                {
                    return string.Empty;
                }

                return Amendment.TimeEntry.EndTime.ToString("d");
            }
        }

        public string StartTime
        {
            get
            {
                var startTime = string.Empty;
                // Android shows only the time; iOS and Windows show date and time. Other platforms get
                // an empty string.
                switch (platformInformationService.OS)
                {
                    case PlatformOS.Android:
                        startTime = Amendment.TimeEntry.StartTime.ToString("t");
                        break;
                    case PlatformOS.iOS:
                    case PlatformOS.Windows:
                        startTime = Amendment.TimeEntry.StartTime.ToString("g");
                        break;
                }

                return startTime;
            }
        }

        public string EndTime
        {
            get
            {
                var endTime = string.Empty;
                switch (platformInformationService.OS)
                {
                    case PlatformOS.Android:
                        endTime = Amendment.TimeEntry.EndTime.ToString("t");
                        break;
                    case PlatformOS.iOS:
                    case PlatformOS.Windows:
                        // On iOS and Windows the end date is left out when it matches the start date,
                        // because the start already shows it.
                        endTime = Amendment.TimeEntry.StartTime.Date == 
                                  Amendment.TimeEntry.EndTime.Date 
                            ? Amendment.TimeEntry.EndTime.ToString("t") 
                            : Amendment.TimeEntry.EndTime.ToString("g");
                        break;
                }

                return endTime;
            }
        }

        public Color Color => Amendment.TimeEntry.Type.IsProductive 
            ? ThemeColors.SuccessColor 
            : ThemeColors.DangerColor;

        public string Costcenter => Amendment.TimeEntry.Costcenter?.Name;
        public string SubCostcenter => Amendment.TimeEntry.SubCostcenter?.Name;
        public string Company => Amendment.TimeEntry.Job?.Company?.Name;
        public string Type => Amendment.TimeEntry.Type.Description;

        /// <summary>
        /// Takes the first tuple item returned by TimeEntryExtensions.Duration, using the working
        /// times of the entry's job, and formats it as hours and minutes; 7 h 30 min shows as
        /// 07:30. Job and its WorkingTimeModel must be set here, unlike Company, which tolerates a
        /// missing job.
        /// </summary>
        public string Duration =>
            TimeEntryExtensions.Duration<IList<WorkingTime>, ClockInOut, IList<IHoliday>>(
                    Amendment.TimeEntry,
                    Amendment.TimeEntry.Job.WorkingTimeModel.WorkingTimes,
                    null,
                    Amendment.TimeEntry.Type.IsProductive,
                    default(DateTime))
                .Item1.ToString(@"hh\:mm");

        /// <summary>
        /// Company C and type description D give "C (D)". Without a job or company only D is used,
        /// or an empty string when D is null.
        /// </summary>
        private string GenerateName()
        {
            string title = Amendment.TimeEntry.Job?.Company != null
                ? Amendment.TimeEntry.Job.Company.Name + " (" + Amendment.TimeEntry.Type.Description + ")"
                : Amendment.TimeEntry.Type.Description ?? string.Empty;

            return title;
        }

        /// <summary>
        /// Equal only to another instance of exactly this type whose Amendment equals this one's.
        /// </summary>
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            var amendmentListItemVM = (AmendmentListItemViewModel) obj;
            return Amendment.Equals(amendmentListItemVM.Amendment);
        }

        /// <summary>
        /// Uses the Amendment's hash code, matching Equals, so equal items hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Amendment.GetHashCode();
        }
    }
}
