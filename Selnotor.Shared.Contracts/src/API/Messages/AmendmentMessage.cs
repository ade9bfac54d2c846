namespace Selnotor.Shared.Contracts.API.Messages
{
    using System;
    using Abstractions;

    /// <summary>
    /// Represents an amendment message.
    /// </summary>
    public sealed class AmendmentMessage : ISoftDeleteModel
    {
        /// <summary>
        /// Gets or sets the unique <see cref="Guid">identifier</see>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets whether it is soft deleted.
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DateTime">date</see> of the message.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the text of the message.
        /// </summary>
        /// <value>Text of message.</value>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="UserInfo">user</see> of the message.
        /// </summary>
        /// <value><see cref="UserInfo">UserInfo</see> of message.</value>
        public UserInfo User { get; set; }

        /// <summary>
        /// Gets or sets the direction of the message.
        /// </summary>
        /// <value>Direction of the message.</value>
        public int Direction { get; set; }
    }
}
