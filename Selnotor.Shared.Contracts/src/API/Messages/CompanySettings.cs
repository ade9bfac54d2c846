namespace Selnotor.Shared.Contracts.API.Messages
{
    /// <summary>
    /// Represents settings for a company.
    /// </summary>
    public sealed class CompanySettings
    {
        /// <summary>
        /// Gets or sets the number of minutes which are used as slice minutes when clock-in/out ore used.
        /// </summary>
        /// <value>Number of slice minutes.</value>
        public int ClockInOutTimeSlice { get; set; }
    }
}
