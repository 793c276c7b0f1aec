/*
 * Turns the two kinds of failure the fetch manager meets into a ResponseStatus. FromStatusCode
 * takes the code of an answer that is no success. FromException takes a failed request; the
 * manager handles cancellation and oversize bodies itself before calling it. FromException tries
 * its tests in a fixed order, so the first one that matches decides the status.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Authentication;
using WelmeLio.Core.WEB.Extensions;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch
{
    /// <summary>
    /// Gives HTTP answers and transport failures their ResponseStatus
    /// </summary>
    internal static class ResponseStatusMap
    {
        /// <summary>
        /// The status of an HTTP answer that is no success
        /// </summary>
        internal static ResponseStatus FromStatusCode(HttpStatusCode statusCode)
        {
            // Codes not listed here fall through to the range test below.
            switch ((int)statusCode)
            {
                case 400:
                    return ResponseStatus.BadRequest;
                case 401:
                case 403:
                    return ResponseStatus.Forbidden;
                case 404:
                case 410:
                    return ResponseStatus.NotFound;
                case 405:
                case 415:
                case 501:
                    return ResponseStatus.NotSupported;
            }
            // Any unlisted code of 400 or above, such as 500 or 502, becomes ProtocolError. A code
            // below 400 reaches this line only when the answer was not a success, for example a
            // 304; such a code gives NotSuccess.
            return (int)statusCode >= 400 ? ResponseStatus.ProtocolError : ResponseStatus.NotSuccess;
        }

        /// <summary>
        /// The status of a request that got no usable answer
        /// </summary>
        internal static ResponseStatus FromException(Exception expError)
        {
            // These type tests run before the HttpRequestException and inner-exception searches,
            // so an exception of one of these types is never classified by what it wraps.
            if (expError is NotSupportedException)
            {
                return ResponseStatus.NotSupported;
            }
            if (expError is UriFormatException || expError is InvalidOperationException)
            {
                return ResponseStatus.BadRequest;
            }
            HttpRequestException expRequest = expError as HttpRequestException;
            if (expRequest != null)
            {
                // HttpRequestError values not named here leave the switch without returning, and
                // the search then goes on to socket and IO causes.
                switch (expRequest.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError:
                        return ResponseStatus.NameOrAddressFailure;
                    case HttpRequestError.ConnectionError:
                        return ResponseStatus.NoResponse;
                    case HttpRequestError.SecureConnectionError:
                        // An AuthenticationException anywhere in the chain marks a failure to
                        // trust the peer; any other secure connection failure becomes
                        // SecureChannelFailure.
                        return HasInner<AuthenticationException>(expError) ? ResponseStatus.TrustFailure : ResponseStatus.SecureChannelFailure;
                    case HttpRequestError.ResponseEnded:
                        return ResponseStatus.ConnectionClosed;
                    case HttpRequestError.InvalidResponse:
                        return ResponseStatus.ProtocolError;
                    case HttpRequestError.ConfigurationLimitExceeded:
                        return ResponseStatus.MessageLengthLimitExceeded;
                }
            }
            // The search starts with the exception itself and follows InnerException links, so a
            // SocketException wrapped at any depth is found.
            SocketException expSocket = FindInner<SocketException>(expError);
            if (expSocket != null)
            {
                switch (expSocket.SocketErrorCode)
                {
                    case SocketError.HostNotFound:
                    case SocketError.NoData:
                    case SocketError.TryAgain:
                        return ResponseStatus.NameOrAddressFailure;
                    case SocketError.TimedOut:
                        return ResponseStatus.TimedOut;
                    case SocketError.ConnectionReset:
                    case SocketError.ConnectionAborted:
                        return ResponseStatus.ConnectionClosed;
                    // Any other socket error code counts as no response from the server.
                    default:
                        return ResponseStatus.NoResponse;
                }
            }
            // This is reached only when nothing above matched; an IOException anywhere in the
            // chain is taken as a closed connection.
            if (HasInner<IOException>(expError))
            {
                return ResponseStatus.ConnectionClosed;
            }
            return ResponseStatus.Unknown;
        }

        private static bool HasInner<T>(Exception expError) where T : Exception
        {
            return FindInner<T>(expError) != null;
        }

        private static T FindInner<T>(Exception expError) where T : Exception
        {
            // The walk follows only the single InnerException link, starting with the exception
            // itself. It returns the outermost match, or null when the chain holds none.
            for (Exception exp = expError; exp != null; exp = exp.InnerException)
            {
                if (exp is T expFound)
                {
                    return expFound;
                }
            }
            return null;
        }
    }
}
