/*
 * Holds one day's actual and target hours for a daily sum row, along with a weekday label and a
 * weekday color that marks weekends and holidays.
 */
using System;
using System.Drawing;
using MvvmCross.ViewModels;
using Selnotor.BusinessLayer.MvxAddons;
using Selnotor.Shared.Core.Extensions;

namespace Selnotor.BusinessLayer.ViewModels
{
    public sealed class DailySumViewModel : MvxViewModel
    {
        public DailySumViewModel(DateTime date, bool isHoliday)
        {
            // Only the date part is stored, so the time of day of the argument is ignored.
            Date = date.Date;
            IsHoliday = isHoliday;
        }

        public bool IsHoliday { get; }

        public string DayOfWeek => Date.ToString("ddd");

        /// <summary>
        /// Saturdays, Sundays and holidays use the theme's danger color, and all other days use
        /// black.
        /// </summary>
        public Color DayOfWeekTextColor => (Date.DayOfWeek == System.DayOfWeek.Saturday || Date.DayOfWeek == System.DayOfWeek.Sunday || IsHoliday) ? ThemeColors.DangerColor : Color.Black;

        public DateTime Date { get; }

        public string DateFormatted => Date.ToString("d");

        public TimeSpan ActualHours { get; set; }

        public TimeSpan TargetHours { get; set; }

        /// <summary>
        /// Days whose midnight is still ahead of now show zero. Today and past days show actual
        /// minus target before normalization, e.g. 7:30 actual and 8:00 target give minus 30
        /// minutes.
        /// </summary>
        public TimeSpan DifferenceHours => Date > DateTime.Now ? TimeSpan.Zero : (ActualHours - TargetHours).NormalizeToMinutes(1);
    }
}
