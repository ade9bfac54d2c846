namespace Selnotor.Shared.Contracts.Abstractions.Models
{
    using System;

    /// <summary>
    /// Represents a model of a clock-in/-out.
    /// </summary>
    public interface IClockInOut
    {
        /// <summary>
        /// Gets or sets the <see cref="TimeSpan">time</see> where the user shall clock-in.
        /// </summary>
        /// <value>TimeSpan of time clock-in shall happen.</value>
        TimeSpan From { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="TimeSpan">time</see> where the user shall clock-out.
        /// </summary>
        /// <value>TimeSpan of time clock-out shall happen.</value>
        TimeSpan To { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ClockInOutType">type</see> of the clock-in/out.
        /// </summary>
        ClockInOutType Type { get; set; }
    }
}
