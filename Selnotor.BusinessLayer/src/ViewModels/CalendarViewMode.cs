/*
 * Lists the three calendar display ranges: month, week and year.
 */
namespace Selnotor.BusinessLayer.ViewModels
{
    public enum CalendarViewMode
    {
        Month,
        Week,
        Year
    }
}
