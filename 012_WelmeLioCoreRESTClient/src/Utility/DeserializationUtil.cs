using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using WelmeLio.Core.REST.Client.Errors.Local;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Shared.Model;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace WelmeLio.Core.REST.Client.Utility
{
    /// <summary>
    /// Utility class for deserializing responses.
    /// </summary>
    public class DeserializationUtil
    {
        /// <summary>
        /// Processes a response. 
        /// 
        /// This will only exist for REST calls which return not response data.
        /// 
        /// This throws an error if the response indicates a REST error.
        /// </summary>
        /// <param name="responseMessage">Incoming REST response message.</param>
        /// <param name="errorProcessor">Remote error processor.</param>
        public static async Task ProcessResponse(HttpResponseMessage responseMessage, IRemoteErrorProcessor errorProcessor)
        {
            // Only the status code is checked here; the body of a successful response is never
            // read or decoded.
            await ProcessError(responseMessage, errorProcessor);
        }

        /// <summary>
        /// Reads the JSON response. This checks it against the error processor.
        /// 
        /// This throws an error if the response indicates a REST error.
        /// </summary>
        /// <param name="responseMessage">Incoming REST response message.</param>
        /// <param name="errorProcessor">Remote error processor.</param>
        public static async Task<MemoryStream> ReadResponse(HttpResponseMessage responseMessage, IRemoteErrorProcessor errorProcessor)
        {
            // The error check runs before the copy, so an error body is never returned as data.
            await ProcessError(responseMessage, errorProcessor);

            var memoryStream = new MemoryStream();

            try
            {
                // The whole body is buffered in memory, so the caller receives a seekable stream
                // that no longer depends on the response.
                await responseMessage.Content.CopyToAsync(memoryStream);
                // The position is rewound to zero so the caller reads from the start rather than
                // from the end of the copied data.
                memoryStream.Position = 0;
            }
            catch (Exception ex)
            {
                // A failure while copying the body is reported as a decoding failure, not as a
                // transport failure.
                throw new DecodingResponseException(ex);
            }

            return memoryStream;
        }

        /// <summary>
        /// Deserializes the JSON response. This checks it against the error processor.
        /// 
        /// This throws an error if the response indicates a REST error.
        /// </summary>
        /// <param name="responseMessage">Incoming REST response message.</param>
        /// <param name="errorProcessor">Remote error processor.</param>
        public static async Task<TResult> DeserializeResponse<TResult>(HttpResponseMessage responseMessage, IRemoteErrorProcessor errorProcessor)
        {
            // The body is read once, before the status check, so the same text can serve as both
            // error details and data.
            var responseText = await responseMessage.Content.ReadAsStringAsync();

            // PROCESS ERROR IF NEEDED
            ProcessError(responseMessage, errorProcessor, responseText);

            // A body that decodes to null yields default(TResult), for example null for a class or
            // 0 for an int, instead of an exception.
            try
            {
                // DESERIALIZE TO OUR TYPE
                ResponseData<TResult> response = JSON.Decode<ResponseData<TResult>>(responseText);

                // LOADED
                return response != null ? response.Data : default(TResult);
            }
            catch (Exception ex)
            {
                throw new DecodingResponseException(ex);
            }
        }

        /// <summary>
        /// Check response for errors and process them.
        /// </summary>
        private static async Task ProcessError(HttpResponseMessage responseMessage, IRemoteErrorProcessor errorProcessor)
        {
            // If CreateError returns null for an error status, the throw statement raises a
            // NullReferenceException.
            if (errorProcessor.IsError(responseMessage.StatusCode))
            {
                // VALIDATE
                var responseText = await responseMessage.Content.ReadAsStringAsync();

                // READ THE ERROR
                throw errorProcessor.CreateError(responseMessage.StatusCode, responseText);
            }
        }

        /// <summary>
        /// Check response for errors and process them.
        /// </summary>
        private static void ProcessError(HttpResponseMessage responseMessage, IRemoteErrorProcessor errorProcessor, string responseText)
        {
            // PROCESS ERROR IF NEEDED
            if (!errorProcessor.IsError(responseMessage.StatusCode))
            {
                // A success status leaves the already-read text for the caller to decode.
                return;
            }

            // The thrown exception carries the raw body text, which the RemoteAPIException types
            // later try to decode as error entries.
            throw errorProcessor.CreateError(responseMessage.StatusCode, responseText);
        }
    }
}
