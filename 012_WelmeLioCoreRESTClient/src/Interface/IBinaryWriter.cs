using System;
using System.IO;
using System.Threading.Tasks;

namespace WelmeLio.Core.REST.Client.Interface
{
    /// <summary>
    /// Contract class for POSTs and PUTs that send data and get back binary data.
    /// </summary>
    public interface IBinaryWriter : IDisposable
    {
        /// <summary>
        /// Posts JSON to the URL and gets back a response stream in memory.
        /// </summary>
        Task<MemoryStream> PostRequestAsync(string url, object content);

        /// <summary>
        /// Execute a PUT with a stream in it and get back a response stream that is the data.
        /// </summary>
        Task<Stream> PutStreamAsync(string url, Stream streamUpload);
    }
}
