namespace Selnotor.Shared.Contracts.Abstractions.Models
{
    /// <summary>
    /// Represents the mode how date of year shall be used (fixed, christian easter ...).
    /// </summary>
    public enum HolidayDateOfYearCalcMode
    {
        /// <summary>
        /// Represents a fixed date in each year.
        /// </summary>
        FixedDate = 0,

        /// <summary>
        /// Represents a day in relation to christian easter sunday.
        /// </summary>
        ChristianEasterSunday = 1,

        /// <summary>
        /// Represents a day in relation to orthodox easter sunday.
        /// </summary>
        OrthodoxEasterSunday = 2,
    }
}
