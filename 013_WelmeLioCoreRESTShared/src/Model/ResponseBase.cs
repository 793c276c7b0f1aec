/*
 * Gives every response one shape: a typed Data payload and an Errors array. The subclasses set one
 * side and null the other, so success carries data with null Errors and failure carries errors
 * with null Data.
 */
namespace WelmeLio.Core.REST.Shared.Model
{
    public class ResponseBase<TData>
    {
        public TData Data { get; set; }
        public ErrorEntry[] Errors { get; set; }
    }

    public class ResponseData<TData> : ResponseBase <TData>
    {
        public ResponseData()
        {
            this.Data = default(TData);
            this.Errors = null;
        }

        public ResponseData(TData tData)
        {
            this.Data = tData;
            this.Errors = null;
        }
    }
    
    public class ResponseEmpty : ResponseBase<object>
    {
        public ResponseEmpty()
        {
            this.Data = null;
            this.Errors = null;
        }
    }

    public class ResponseError : ResponseBase<object>
    {
        /// <summary>
        /// Errors keeps its default of null until it is assigned.
        /// </summary>
        public ResponseError()
        {
            this.Data = null;
        }

        public ResponseError(ErrorEntry errorEntry)
        {
            this.Data = null;
            // A single entry is wrapped in a one-element array.
            this.Errors = new ErrorEntry[] { errorEntry };
        }

        public ResponseError(ErrorEntry[] errorEntries)
        {
            this.Data = null;
            this.Errors = errorEntries;
        }
    }
}
