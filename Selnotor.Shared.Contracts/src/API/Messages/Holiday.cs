namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using Abstractions;
    using Abstractions.Models;

    /// <summary>
    /// Represents a holiday.
    /// </summary>
    public sealed class Holiday : IGuidModel, IHoliday
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="HolidayDateOfYearCalcMode">holiday calculation mode</see>.
        /// </summary>
        public HolidayDateOfYearCalcMode DateOfYearCalcMode { get; set; }

        /// <summary>
        /// Gets or sets the month when the <see cref="HolidayDateOfYearCalcMode.FixedDate">holiday</see> takes place.
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// Gets or sets the day when the <see cref="HolidayDateOfYearCalcMode.FixedDate">holiday</see> takes place.
        /// </summary>
        public int Day { get; set; }

        /// <summary>
        /// Gets or sets an offset in days.
        /// </summary>
        public int OffsetDays { get; set; }

        /// <summary>
        /// Gets or sets an offset in hours.
        /// </summary>
        public int OffsetHours { get; set; }

        /// <summary>
        /// Gets or sets a description for the holiday.
        /// </summary>
        public string Description { get; set; }
    }
}
