namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using System.Collections.Generic;
    using Abstractions;

    /// <summary>
    /// Represents a holiday calendar.
    /// </summary>
    public sealed class HolidayCalendar : IGuidModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets a description of the holiday calendar.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the archived date.
        /// </summary>
        public DateTime? ArchivedOn { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IList{T}">list</see> of holidays.
        /// </summary>
        public IList<Holiday> Holidays { get; set; }
    }
}
