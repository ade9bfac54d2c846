namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using System.Collections.Generic;
    using Abstractions;
    using Abstractions.Models;

    /// <summary>
    /// Represents a working time of a specific date.
    /// </summary>
    public sealed class WorkingTime : IGuidModel, IWorkingTime<ClockInOut>
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DayOfWeek">day</see> of the working time.
        /// </summary>
        /// <value>Day of clock-in/-out.</value>
        public DayOfWeek Day { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IList{T}">list</see> of <see cref="ClockInOut">clock-in/-outs</see>.
        /// </summary>
        public IList<ClockInOut> ClockInOuts { get; set; }
    }
}
