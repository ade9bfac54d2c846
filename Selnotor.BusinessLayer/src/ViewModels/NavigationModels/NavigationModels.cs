namespace Selnotor.BusinessLayer.ViewModels.NavigationModels
{
    using System;

    /// <summary>
    /// Data to navigation to the <see cref="Views.RapportView" />.
    /// </summary>
    public sealed class GuidNavigation
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public Guid Guid { get; set; }
    }

    /// <summary>
    /// Data to navigation to the <see cref="Views.RapportView" />.
    /// </summary>
    public sealed class TimeEntryNavigation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeEntryNavigation" /> class.
        /// </summary>
        public TimeEntryNavigation()
        {
            // The creation stamp is in UTC, unlike Date, which is compared with local today when a
            // new entry is made.
            this.Now = DateTime.UtcNow;
        }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>The date.</value>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the creation time in UTC.
        /// </summary>
        /// <value>The creation time.</value>
        public DateTime Now { get; set; }
    }
}
