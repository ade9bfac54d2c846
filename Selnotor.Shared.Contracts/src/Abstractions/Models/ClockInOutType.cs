namespace Selnotor.Shared.Contracts.Abstractions.Models
{
    /// <summary>
    /// Defines the types of <see cref="IClockInOut">clock-in/out</see>s.
    /// </summary>
    public enum ClockInOutType
    {
        /// <summary>
        /// Represents a clock-in/-out for working.
        /// </summary>
        Work = 0,

        /// <summary>
        /// Represents a clock-in/-out as optional break.
        /// </summary>
        BreakOptional = 1000,

        /// <summary>
        /// Represents a clock-in/-out as mandatory break.
        /// </summary>
        Break = 1500,
    }
}
