using System;
using WelmeLio.Core.REST.Shared.Model;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace WelmeLio.Core.REST.Client.Errors.Shared
{
    /// <summary>
    /// Base exception for Remote API exceptions.
    /// </summary>
    [Serializable]
    public abstract class RemoteAPIException : RESTAPIException
    {
        /// <summary>
        /// This field is filled on first read and then reused, so the message is decoded at most
        /// once.
        /// </summary>
        private ErrorEntry[] _errorEntries;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected RemoteAPIException(string errorMessage)
            : base(errorMessage)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected RemoteAPIException(Exception ex)
            : base(ex)
        {
        }

        /// <summary>
        /// Gets the successfully decoded list of Error entries.
        /// 
        /// Never returns Null. Instead it could be empty if there are no entries.
        /// </summary>
        public ErrorEntry[] ErrorEntries
        {
            get
            {
                if (_errorEntries == null)
                {
                    try
                    {
                        // The message holds the raw response body passed to the constructor, which
                        // is why it is decoded as JSON here.
                        var checkValue = Message;

                        if (!string.IsNullOrEmpty(checkValue))
                        {
                            // A body that is not JSON is ignored by the catch block below, leaving
                            // the list empty rather than throwing from a property getter.
                            ResponseError responseError = JSON.Decode<ResponseError>(checkValue);

                            _errorEntries = responseError?.Errors;
                        }
                    }
                    catch (Exception)
                    {
                        // ignore
                    }

                    // MAKE SURE ITS NON-NULL
                    if (_errorEntries == null)
                    {
                        // An empty array is cached as well, so a message that fails to decode is
                        // not decoded again on later reads.
                        _errorEntries = new ErrorEntry[0];
                    }
                }

                return _errorEntries;
            }
        }
    }
}
