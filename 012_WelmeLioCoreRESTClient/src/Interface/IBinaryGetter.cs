using System;
using System.IO;
using System.Threading.Tasks;

namespace WelmeLio.Core.REST.Client.Interface
{
    /// <summary>
    /// Contract class for GETting a binary file.
    /// </summary>
    public interface IBinaryGetter : IDisposable
    {
        /// <summary>
        /// Executes the GET on a formatted URL and gets back the response stream in memory.
        /// </summary>
        Task<MemoryStream> GetResponseAsync(string baseUrl, params object[] urlparameters);

        /// <summary>
        /// Executes the GET and gets back the response stream in memory.
        /// </summary>
        Task<MemoryStream> GetResponseAsync(string url);

        /// <summary>
        /// Executes the GET and return back the response stream.
        /// </summary>
        Task<Stream> GetStreamAsync(string url);
    }
}
