/*
 * A recorded piece of work: times, job, type, costcenters, comment, images, locking, and the
 * computed Duration and Breaks. Every property setter stores the value and raises PropertyChanged,
 * even when the value is unchanged, so listeners are always notified. Duration and Breaks are
 * written by UpdateDuration, not computed in this class.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.DataModels.Models
{
    public sealed class TimeEntry : SoftDeleteModelBase, ITimeEntry
    {
        /// <summary>
        /// Backing fields for the notifying properties below.
        /// </summary>
        private decimal breaks;

        private string comment;

        private Costcenter costcenter;

        private decimal duration;

        private DateTime endTime;

        private Guid id;

        private ObservableCollection<FileInformation> images;

        private bool isLocked;

        private Job job;

        private DateTime startTime;

        private SubCostcenter subCostcenter;

        private TimeEntryType type;

        private bool useOptionalBreaks;

        /// <summary>
        /// Id notifies here too; changing it also changes the hash code that equality and hashed
        /// collections rely on.
        /// </summary>
        public override Guid Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Comment
        {
            get => comment;
            set
            {
                comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public Job Job
        {
            get => job;
            set
            {
                job = value;
                OnPropertyChanged(nameof(Job));
            }
        }

        public bool IsLocked
        {
            get => isLocked;
            set
            {
                isLocked = value;
                OnPropertyChanged(nameof(IsLocked));
            }
        }

        public Costcenter Costcenter
        {
            get => costcenter;
            set
            {
                costcenter = value;
                OnPropertyChanged(nameof(Costcenter));
            }
        }

        public SubCostcenter SubCostcenter
        {
            get => subCostcenter;
            set
            {
                subCostcenter = value;
                OnPropertyChanged(nameof(SubCostcenter));
            }
        }

        public TimeEntryType Type
        {
            get => type;
            set
            {
                type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// Set by UpdateDuration together with Breaks.
        /// </summary>
        public decimal Duration
        {
            get => duration;
            set
            {
                duration = value;
                OnPropertyChanged(nameof(Duration));
            }
        }

        public decimal Breaks
        {
            get => breaks;
            set
            {
                breaks = value;
                OnPropertyChanged(nameof(Breaks));
            }
        }

        /// <summary>
        /// Tracks the collection, so edits inside it raise PropertyChanged for Images, not only
        /// reassignment.
        /// </summary>
        public ObservableCollection<FileInformation> Images
        {
            get => images;
            set
            {
                // Reassigning the same collection does nothing. ObservableCollection compares by
                // reference, so a new collection with the same items still counts as a change.
                // Null to null passes this check and still notifies.
                if (images?.Equals(value) ?? false) return;

                // Detach from the old collection first, or its later edits would keep notifying
                // for this entry.
                if (images != null)
                    images.CollectionChanged -= ImagesOnCollectionChanged;
                images = value;
                // A null value leaves nothing subscribed.
                if (value != null)
                    images.CollectionChanged += ImagesOnCollectionChanged;
                OnPropertyChanged(nameof(Images));
            }
        }

        public DateTime StartTime
        {
            get => startTime;
            set
            {
                startTime = value;
                OnPropertyChanged(nameof(StartTime));
            }
        }

        public DateTime EndTime
        {
            get => endTime;
            set
            {
                endTime = value;
                OnPropertyChanged(nameof(EndTime));
            }
        }

        public bool UseOptionalBreaks
        {
            get => useOptionalBreaks;
            set
            {
                useOptionalBreaks = value;
                OnPropertyChanged(nameof(UseOptionalBreaks));
            }
        }

        /// <summary>
        /// Forwards any add, remove, replace, move or reset in Images as a change of the Images
        /// property.
        /// </summary>
        private void ImagesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            OnPropertyChanged(nameof(Images));
        }
    }
}
