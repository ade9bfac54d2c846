namespace Selnotor.Shared.Contracts.API
{
    using System;

    /// <summary>
    /// Defines a value wrapper to pass a key, data, exception and status informations.
    /// </summary>
    /// <typeparam name="TData">Type of the value to be passed.</typeparam>
    /// <typeparam name="TKey">Type of the key to be passed.</typeparam>
    public sealed class DataDetail<TData, TKey> : DataDetail<TData>
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>Key to pass.</value>
        public TKey Id { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDetail{TData, TKey}"/> class.
        /// </summary>
        public DataDetail()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDetail{TData, TKey}"/> class.
        /// </summary>
        /// <param name="id">Key to pass.</param>
        /// <param name="data">Value to pass.</param>
        public DataDetail(TKey id, TData data)
            : base(data)
        {
            // Id is set after the base constructor, so Status is already Ok when the key is
            // assigned.
            this.Id = id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDetail{TData, TKey}"/> class.
        /// </summary>
        /// <param name="id">Key to pass.</param>
        /// <param name="exception">Exception to pass.</param>
        public DataDetail(TKey id, Exception exception)
            : base(default(TData), exception)
        {
            // Data stays default(TData), for example null or zero, so callers should read
            // Exception and Status to see the failure and use Id to tell which key it belongs to.
            this.Id = id;
        }
    }
}
