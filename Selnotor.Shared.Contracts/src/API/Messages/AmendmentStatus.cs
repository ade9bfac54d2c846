namespace Selnotor.Shared.Contracts.API.Messages
{
    /// <summary>
    /// Defines the possible states of an <see cref="Amendment">amendment</see>.
    /// </summary>
    public enum AmendmentStatus
    {
        /// <summary>
        /// Represents that the amendment is being created.
        /// </summary>
        Creating = 0,

        /// <summary>
        /// Represents that the amendment is being open.
        /// </summary>
        Open = 1,

        /// <summary>
        /// Represents that the amendment is being accepted.
        /// </summary>
        Accepted = 5,

        /// <summary>
        /// Represents that the amendment is being rejected.
        /// </summary>
        Rejected = 10,

        /// <summary>
        /// Represents that the amendment is being closed.
        /// </summary>
        Closed = 50,
    }
}
