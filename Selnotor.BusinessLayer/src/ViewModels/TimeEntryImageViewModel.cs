namespace Selnotor.BusinessLayer.ViewModels
{
    using MvvmCross.Commands;
    using System.Windows.Input;
    using Selnotor.DataModels.Models;

    /// <summary>
    /// View-Model extension for images of TimeEntry.
    /// </summary>
    public sealed class TimeEntryImageViewModel
    {
        /// <summary>
        /// The parent view model supplies the lock state and performs removal, so this wrapper
        /// holds no entry state of its own.
        /// </summary>
        private readonly TimeEntryViewModelBase vmBase;
        private MvxCommand removePictureCmd;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeEntryImageViewModel" /> class.
        /// </summary>
        /// <param name="vmBase">
        /// The parent VM
        /// </param>
        /// <param name="model">
        /// The model.
        /// </param>
        public TimeEntryImageViewModel(TimeEntryViewModelBase vmBase, FileInformation model)
        {
            this.vmBase = vmBase;
            // The model is kept as given; sync state is read from it on every access, not cached.
            this.Model = model;
        }

        #endregion

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        public FileInformation Model { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="BusinessLayer.ViewModels.TimeEntryImageViewModel" /> is locked.
        /// </summary>
        /// <value><c>true</c> if locked; otherwise, <c>false</c>.</value>
        public bool Locked => this.vmBase.TimeEntryContext.TimeEntry.IsLocked;

        /// <summary>
        /// Gets a value indicating whether this <see cref="TimeEntryImageViewModel"/> is synced.
        /// </summary>
        /// <value><c>true</c> if synced; otherwise, <c>false</c>.</value>
        public bool Synced => Model.LastSynchronized.HasValue && Model.LastSynchronized >= Model.LastModified;

        /// <summary>
        /// Gets the remove picture command.
        /// </summary>
        /// <value>The remove picture command.</value>
        public ICommand RemovePictureCmd => removePictureCmd ??= new MvxCommand(() => this.vmBase.RemovePictureCmd.Execute(Model.Id));
    }
}
