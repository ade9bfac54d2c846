namespace Selnotor.Shared.Contracts.API.Messages
{
    /// <summary>
    /// Defines an information dto for the current (logged-in) user.
    /// </summary>
    public sealed class UserInformation
    {
        /// <summary>
        /// Gets or sets the <see cref="UserType">type</see> of user.
        /// </summary>
        /// <value><see cref="UserType">Type</see> of user.</value>
        public UserType UserType { get; set; }

        /// <summary>
        /// Gets or sets the forename of the user.
        /// </summary>
        /// <value>Forename of user.</value>
        public string Forename { get; set; }

        /// <summary>
        /// Gets or sets the surename of the user.
        /// </summary>
        /// <value>Surename of user.</value>
        public string Surename { get; set; }

        /// <summary>
        /// Gets or sets the e-mail address of the user.
        /// </summary>
        /// <value>E-mail address.</value>
        public string EMail { get; set; }

        /// <summary>
        /// Gets or sets the username of the user.
        /// </summary>
        /// <value>Username of user.</value>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets a url to the avatar image.
        /// </summary>
        public string AvatarUrl { get; set; }
    }
}
