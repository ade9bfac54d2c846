/*
 * Holds the editing state for one time entry: the chosen job, cost center, sub cost center, day
 * and that day's working time, plus the pick lists derived from them. Selection setters and the
 * entry's own PropertyChanged events both feed three refresh methods, which rebuild the cost
 * center and sub cost center lists and look up the working time, then raise PropertyChanged so
 * bindings update. Comment and WorkingThroughBreaks read and write straight through to the wrapped
 * TimeEntry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Selnotor.DataModels.Contexts;
using Selnotor.DataModels.Models;

using Selnotor.DataModels;
using Selnotor.Shared.Core.Extensions.Models;

namespace Selnotor.BusinessLayer.Services.Contexts
{
    public sealed class CreateOrEditTimeEntryContext : ICreateOrEditTimeEntryContext, INotifyPropertyChanged
    {
        public CreateOrEditTimeEntryContext(
            DateTime forDate,
            TimeEntry timeEntry,
            TimeEntryType[] timeEntryTypes,
            CreateOrEditTimeEntryContextMode mode)
        {
            TimeEntry = timeEntry;
            TimeEntryTypes = timeEntryTypes;
            // Selections start from the entry; job and cost center go into their fields, bypassing
            // the setters, so the refreshes run once at the end of the constructor.
            SelectedType = timeEntry.Type;
            selectedJob = timeEntry.Job;
            selectedCostcenter = timeEntry.Costcenter;
            SelectedSubCostcenter = timeEntry.SubCostcenter;
            this.forDate = forDate.Date;

            Mode = mode;

            // Mirrors entry edits into the context. A new cost center clears the selected sub cost
            // center and the entry's own, so neither stays pointed into the previous cost center.
            TimeEntry.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Costcenter")
                {
                    SelectedCostcenter = TimeEntry.Costcenter;
                    TimeEntry.SubCostcenter = null;
                    return;
                }

                if (args.PropertyName == "SubCostcenter")
                {
                    SelectedSubCostcenter = TimeEntry.SubCostcenter;
                    return;
                }

                // SET JOB
                if (args.PropertyName == "Job")
                {
                    SelectedJob = TimeEntry.Job;
                    return;
                }

                // SET TIME ENTRY DATE
                if (args.PropertyName == "StartTime")
                {
                    // Going through ForDate drops the time of day and rebuilds both lists and the
                    // working time for the new day.
                    ForDate = TimeEntry.StartTime;
                    return;
                }

                // SET WORKING THROUGH BREAKS 
                if (args.PropertyName == "UseOptionalBreaks")
                {
                    // Raised under the other name because WorkingThroughBreaks is the inverse of
                    // UseOptionalBreaks.
                    OnPropertyChanged("WorkingThroughBreaks");
                }
            };

            RefreshCostcenters();
            RefreshSubCostcenters();
            RefreshWorkingTime();
        }

        public DateTime ForDate 
        { 
            get => forDate.Date; 
            set
            {
                forDate = value.Date; 
                RefreshCostcenters();
                RefreshSubCostcenters();
                RefreshWorkingTime();
            }
        }

        public TimeEntry TimeEntry { get; }
        public TimeEntryType[] TimeEntryTypes { get; }
        public Costcenter[] Costcenters { get; private set; }
        public SubCostcenter[] SubCostcenters { get; private set; }

        private Costcenter selectedCostcenter;
        private WorkingTime selectedDayWorkingTime;
        private Job selectedJob;
        private DateTime forDate;

        /// <summary>
        /// Changing the job reruns all three refreshes, but the cost center list is built from the
        /// company of TimeEntry.Job, not from this property.
        /// </summary>
        public Job SelectedJob
        {
            get => selectedJob;
            set
            {
                selectedJob = value;
                RefreshCostcenters();
                RefreshSubCostcenters();
                RefreshWorkingTime();
            }
        }

        public TimeEntryType SelectedType { get; set; }

        public Costcenter SelectedCostcenter
        {
            get => selectedCostcenter;
            set
            {
                selectedCostcenter = value;
                SelectedSubCostcenter = null;
                RefreshSubCostcenters();
            }
        }

        public SubCostcenter SelectedSubCostcenter { get; set; }

        public CreateOrEditTimeEntryContextMode Mode { get; }

        /// <summary>
        /// Also raises change for the two break properties, since both are computed from this
        /// value.
        /// </summary>
        public WorkingTime SelectedDayWorkingTime
        {
            get => selectedDayWorkingTime;
            set
            {
                selectedDayWorkingTime = value;
                OnPropertyChanged("SelectedDayWorkingTime");
                OnPropertyChanged("HasOptionalBreaks");
                OnPropertyChanged("OptionalBreaks");
            }
        }

        public void RefreshWorkingTime()
        {
            // With no job the previous working time stays. SingleOrDefault gives null when no
            // working time matches the day and throws when two share it.
            if (SelectedJob == null) return;

            SelectedDayWorkingTime = SelectedJob.WorkingTimeModel.WorkingTimes.SingleOrDefault(time => time.Day == ForDate.DayOfWeek);
        }

        public void RefreshCostcenters()
        {
            // The list always begins with a placeholder named RapportView_Costcenter. Archived
            // items stay while ArchivedOn is on or after the day: one archived 5 May 14:00 is
            // still listed for 5 May (compared at midnight) and gone for 6 May.
            if (TimeEntry?.Job?.Company?.Costcenters == null || (TimeEntry.Job.Company.Costcenters != null && TimeEntry.Job.Company.Costcenters.Count <= 0))
            {
                Costcenters = new[] { new Costcenter() { Name = "RapportView_Costcenter" } };
            }
            else
            {
                var costcenters = TimeEntry
                    .Job
                    .Company
                    .Costcenters
                    .Where(sc => (!sc.ArchivedOn.HasValue || sc.ArchivedOn >= forDate))
                    .OrderBy(o => o.Name)
                    .ToArray();
                var array = new[] { new Costcenter() { Name = "RapportView_Costcenter" } };
                array = costcenters.Length != 0 ? array.Concat(costcenters).ToArray() : array;
                Costcenters = array;
            }

            OnPropertyChanged("Costcenters");
        }

        public void RefreshSubCostcenters()
        {
            // Built the same way from SelectedCostcenter, with its own placeholder first.
            if (SelectedCostcenter?.SubCostcenters == null ||
              (SelectedCostcenter.SubCostcenters != null && SelectedCostcenter.SubCostcenters.Count <= 0))
            {
                SubCostcenters = new[] { new SubCostcenter() { Name = "RapportView_SubCostcenter" } };
            }
            else
            {
                var subCostCenters =
                    SelectedCostcenter
                        .SubCostcenters
                        .Where(sc => (!sc.ArchivedOn.HasValue || sc.ArchivedOn >= forDate))
                        .OrderBy(o => o.Name)
                        .ToArray();
                SubCostcenters = new[] { new SubCostcenter() { Name = "RapportView_SubCostcenter" } }
                    .Concat(subCostCenters)
                    .ToArray();

                // handled the change of CostCenter of timeentry
                if (TimeEntry?.Costcenter?.SubCostcenters != null && !TimeEntry.Costcenter.SubCostcenters.Contains(TimeEntry.SubCostcenter))
                {
                    TimeEntry.SubCostcenter = SubCostcenters.First();
                    TimeEntry.SubCostcenter = null;
                }
            }

            OnPropertyChanged("SubCostcenters");
        }

        public bool WorkingThroughBreaks
        {
            get => !TimeEntry.UseOptionalBreaks;
            set => TimeEntry.UseOptionalBreaks = !value;
        }

        /// <summary>
        /// Both are recomputed on each read; with no working time there are no optional breaks and
        /// OptionalBreaks is an empty list.
        /// </summary>
        public bool HasOptionalBreaks => SelectedDayWorkingTime != null && SelectedDayWorkingTime.ClockInOuts.Any(cio => cio.Type.IsOptional());

        public List<ClockInOut> OptionalBreaks => SelectedDayWorkingTime == null ? new List<ClockInOut>() : SelectedDayWorkingTime.ClockInOuts.Where(cio => cio.Type.IsOptional()).ToList();

        public string Comment
        {
            get => TimeEntry.Comment;
            set => TimeEntry.Comment = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller here passes the property name explicitly.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
