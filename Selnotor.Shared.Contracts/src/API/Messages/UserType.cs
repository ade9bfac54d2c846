namespace Selnotor.Shared.Contracts.API.Messages
{
    /// <summary>
    /// Represents a type of a user.
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// Represents a not existing type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Represents a normal user.
        /// </summary>
        Normal = 1,

        /// <summary>
        /// Represents the company admin type.
        /// </summary>
        CompanyAdmin = 100,

        /// <summary>
        /// Represents admin type.
        /// </summary>
        Admin = 1000,
    }
}
