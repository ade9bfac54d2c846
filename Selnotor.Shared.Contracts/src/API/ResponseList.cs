namespace Selnotor.Shared.Contracts.API
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a wrapper for a value list.
    /// </summary>
    /// <typeparam name="T">Type of the value.</typeparam>
    public sealed class ResponseList<T>
    {
        /// <summary>
        /// Gets or sets the <see cref="List{T}">value list</see>.
        /// </summary>
        public List<T> Data { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseList{T}"/> class.
        /// </summary>
        public ResponseList()
        {
            // Data starts as an empty list rather than null, so readers can enumerate it without a
            // null check.
            this.Data = new List<T>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseList{T}"/> class.
        /// </summary>
        /// <param name="elements">Collection of values.</param>
        public ResponseList(IEnumerable<T> elements)
        {
            // The elements are copied into a new list, so later changes to the source sequence do
            // not show up in Data.
            this.Data = new List<T>(elements);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResponseList{T}"/> class.
        /// </summary>
        /// <param name="elements">Values.</param>
        public ResponseList(params T[] elements)
        {
            // This builds a list from the params array, for example ResponseList(a, b) holds two
            // items.
            this.Data = new List<T>(elements);
        }
    }
}
