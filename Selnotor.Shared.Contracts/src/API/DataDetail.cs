namespace Selnotor.Shared.Contracts.API
{
    using System;

    /// <summary>
    /// Defines a value wrapper to pass data, exception and status informations.
    /// </summary>
    /// <typeparam name="TData">Type of the value to be passed.</typeparam>
    public class DataDetail<TData>
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>Value to pass.</value>
        public TData Data { get; set; }

        /// <summary>
        /// Gets or sets a possible exception.
        /// </summary>
        /// <value>Exception to pass.</value>
        public Exception Exception { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ResponseStatusEnum">status</see> of the wrapped value.
        /// </summary>
        public ResponseStatusEnum Status { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDetail{TData}"/> class.
        /// </summary>
        public DataDetail()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDetail{TData}"/> class.
        /// </summary>
        /// <param name="data">Value to pass.</param>
        public DataDetail(TData data)
        {
            // Setting Status to Ok here is what callers test against; the parameterless
            // constructor leaves it at Ok too, because Ok is the zero value.
            this.Data = data;
            this.Status = ResponseStatusEnum.Ok;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDetail{TData}"/> class.
        /// </summary>
        /// <param name="data">Value to pass.</param>
        /// <param name="exception">Exception to pass.</param>
        public DataDetail(TData data, Exception exception)
        {
            // Data is kept beside the exception, so a failed result can still carry a partial
            // value.
            this.Data = data;
            this.Exception = exception;
            // Any exception passed here marks the result Failed, even a null one; the status comes
            // from which constructor is used, not from the argument.
            this.Status = ResponseStatusEnum.Failed;
        }
    }
}
