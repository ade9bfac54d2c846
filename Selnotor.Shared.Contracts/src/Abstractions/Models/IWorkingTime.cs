namespace Selnotor.Shared.Contracts.Abstractions.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a model of a working time of a specific date.
    /// </summary>
    /// <typeparam name="TClockInOut">Type of clock-in/out to use.</typeparam>
    public interface IWorkingTime<TClockInOut>
        where TClockInOut : IClockInOut
    {
        /// <summary>
        /// Gets or sets the <see cref="DayOfWeek">day</see> of the working time.
        /// </summary>
        /// <value>Day of clock-in/-out.</value>
        DayOfWeek Day { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IList{T}">list</see> of <typeparamref name="TClockInOut"/> clock-in/-outs.
        /// </summary>
        IList<TClockInOut> ClockInOuts { get; set; }
    }
}
