namespace Selnotor.Shared.Contracts.Abstractions.Models
{
    /// <summary>
    /// Represents a model of a holiday.
    /// </summary>
    public interface IHoliday
    {
        /// <summary>
        /// Gets or sets the <see cref="HolidayDateOfYearCalcMode">holiday date of year calculation mode</see>.
        /// </summary>
        HolidayDateOfYearCalcMode DateOfYearCalcMode { get; set; }

        /// <summary>
        /// Gets or sets the month when the <see cref="HolidayDateOfYearCalcMode.FixedDate">holiday</see> takes place.
        /// </summary>
        int Month { get; set; }

        /// <summary>
        /// Gets or sets the day when the <see cref="HolidayDateOfYearCalcMode.FixedDate">holiday</see> takes place.
        /// </summary>
        int Day { get; set; }

        /// <summary>
        /// Gets or sets an offset in days.
        /// </summary>
        int OffsetDays { get; set; }

        /// <summary>
        /// Gets or sets an offset in hours.
        /// </summary>
        int OffsetHours { get; set; }
    }
}
