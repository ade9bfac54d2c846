namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using Abstractions;
    using Abstractions.Models;

    /// <summary>
    /// Represents a <see cref="IClockInOut">clock-in/out</see>.
    /// </summary>
    public sealed class ClockInOut : IGuidModel, IClockInOut
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="TimeSpan">time</see> where the user shall clock-in.
        /// </summary>
        /// <value>TimeSpan of time clock-in shall happen.</value>
        public TimeSpan From { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="TimeSpan">time</see> where the user shall clock-out.
        /// </summary>
        /// <value>TimeSpan of time clock-out shall happen.</value>
        public TimeSpan To { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ClockInOutType">type</see> of the clock-in/out.
        /// </summary>
        public ClockInOutType Type { get; set; }

        /// <summary>
        /// Gets or sets a description (optional).
        /// </summary>
        public string Description { get; set; }
    }
}
