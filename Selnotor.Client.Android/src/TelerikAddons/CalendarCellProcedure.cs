/*
 * Binds the Procedure adapter to CalendarCell, so a C# action can handle Telerik calendar cells.
 */
using System;
using Com.Telerik.Widget.Calendar;

namespace Selnotor.Client.Android.TelerikAddons
{
    public class CalendarCellProcedure : Procedure<CalendarCell>
    {
        public CalendarCellProcedure(Action<CalendarCell> action)
            : base(action)
        {
        }
    }
}
