using System;

namespace WelmeLio.Core.REST.Client.Errors.Local
{
    /// <summary>
    /// Exception that will be thrown for low-level client transportation errors.
    /// </summary>
    [Serializable]
    public class TransportException : Shared.RESTAPIException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TransportException(string errorMessage)
            : base(errorMessage)
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        public TransportException(Exception ex)
            : base(ex)
        { }
    }
}
