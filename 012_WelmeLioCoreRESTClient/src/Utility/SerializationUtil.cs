using System.Net.Http;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

namespace WelmeLio.Core.REST.Client.Utility
{
    /// <summary>
    /// Utility class for serializing objects.
    /// </summary>
    public class SerializationUtil
    {
        /// <summary>
        /// Serializes an object to a string.
        /// </summary>
        public static string SerializeObject(object theObject)
        {
            // Extensions are disabled so that the output stays plain JSON a server can parse.
            return JSON.Encode(theObject, new OutputOptions {UseExtensions = false});
        }

        /// <summary>
        /// Serialises an object to be included in the body of an HTTP request as JSON.
        /// </summary>
        public static StringContent SerializeJSONPayload(object theObject)
        {
            // A null object sends an empty body, not the JSON literal null, though the JSON
            // content type is still declared.
            var payload = theObject != null ? JSON.Encode(theObject, new OutputOptions {UseExtensions = false}) : string.Empty;
            return new StringContent(payload, System.Text.Encoding.UTF8, Constants.ApplicationJsonMedia);
        }

        /// <summary>
        /// Serialises an object to be included in the body of an HTTP request as RAW string.
        /// </summary>
        public static StringContent SerializeRawPayload(string payload)
        {
            // The string is sent exactly as given, with no encoding step, so the caller must
            // supply valid JSON.
            return new StringContent(payload, System.Text.Encoding.UTF8, Constants.ApplicationJsonMedia);
        }
    }
}
