using System.Net.Http;
using System.Threading.Tasks;

namespace WelmeLio.Core.REST.Client.Extras
{
    /// <summary>
    /// Utility interface that can monitor REST calls for debugging, logging, etc.
    /// 
    /// Just create an implementation of this interface and pass it to the proper constructors.
    /// </summary>
    public interface IRestMonitor
    {
        /// <summary>
        /// Logs the headers only of a GET (or DELETE).
        /// </summary>
        Task LogRequest(string verb, string url);

        /// <summary>
        /// Logs full request content.
        /// </summary>
         Task LogRequest(string verb, string url, HttpContent content);

        /// <summary>
        /// Logs full response content.
        /// </summary>
        Task LogResponse(HttpResponseMessage responseMessage);
    }
}
