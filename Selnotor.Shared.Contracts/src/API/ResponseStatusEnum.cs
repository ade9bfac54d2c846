namespace Selnotor.Shared.Contracts.API
{
    /// <summary>
    /// Defines the status of a response.
    /// </summary>
    public enum ResponseStatusEnum
    {
        /// <summary>
        /// There was no error.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// There was an error.
        /// </summary>
        Failed = 100,
    }
}
