namespace Selnotor.Shared.Contracts.API.Messages
{
    /// <summary>
    /// Represents a simple information object of a user.
    /// </summary>
    public sealed class UserInfo
    {
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>Username of user.</value>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the type of the user.
        /// </summary>
        /// <value><see cref="UserType">UserType</see> of user.</value>
        public UserType UserType { get; set; }
    }
}
