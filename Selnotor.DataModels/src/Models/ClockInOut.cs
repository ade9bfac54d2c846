/*
 * A typed time-of-day interval with an optional description.
 */
using System;
using System.Text;
using Selnotor.Shared.Contracts.Abstractions.Models;

namespace Selnotor.DataModels.Models
{
    public sealed class ClockInOut : ModelBase, IClockInOut
    {
        public override Guid Id { get; set; }

        public string Description { get; set; }

        public TimeSpan From { get; set; }

        public TimeSpan To { get; set; }

        public ClockInOutType Type { get; set; }

        /// <summary>
        /// Formats both times as short times on today's date. For example, From 8h and To 12h30
        /// give "08:00 - 12:30" plus the type name in a 24-hour culture. A To of 24h or more rolls
        /// into the next day and shows that day's time.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            var date = DateTime.Now.Date;

            sb.Append(date.AddTicks(From.Ticks).ToString("t"));
            sb.Append(" - ");
            sb.Append(date.AddTicks(To.Ticks).ToString("t"));

            sb.Append(" ");
            sb.Append(Type);

            if (!string.IsNullOrEmpty(Description))
            {
                sb.Append(" (");
                sb.Append(Description);
                sb.Append(")");
            }

            return sb.ToString();
        }

    }
}
