/*
 * Company settings; ClockInOutTimeSlice is zero unless set.
 */
namespace Selnotor.DataModels.Models
{
    public sealed class CompanySettings
    {
        public int ClockInOutTimeSlice { get; set; }

        public CompanySettings()
        {
        }
    }
}
