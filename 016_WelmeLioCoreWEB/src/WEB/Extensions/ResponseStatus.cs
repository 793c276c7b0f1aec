namespace WelmeLio.Core.WEB.Extensions
{
    /// <summary>
    /// The outcome of a web request: success, an HTTP answer that is no success, or a transport
    /// failure (the names follow System.Net.WebExceptionStatus)
    /// </summary>
    public enum ResponseStatus
    {
        Ok = 0,
        OK = Ok,

        // HTTP answers that are no success
        BadRequest,
        NotFound,
        Forbidden,
        NotSupported,
        NotSuccess,
        ProtocolError,

        // Request handling
        Cancelled,
        Cancelling,
        RemoveUnsupported,
        MessageLengthLimitExceeded,

        // Transport failures
        KeepAliveFailure,
        ConnectionClosed,
        TrustFailure,
        SecureChannelFailure,
        TimedOut,
        NameOrAddressFailure,
        NoResponse,
        Unknown
    }
}
