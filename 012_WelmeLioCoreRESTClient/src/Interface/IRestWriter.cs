/*
 * Declares disposable async POST, PUT and DELETE calls; the overloads differ in whether a body is
 * sent, whether a T is returned, and how the URL is given.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace WelmeLio.Core.REST.Client.Interface
{
    public interface IRestWriter : IDisposable
    {
        Task PostAsync(string urlFormat, object content, params object[] urlparameters);
        Task PostAsync(string url, object content);

        Task PostAsync(string url);
        Task<T> PostRequestAsync<T>(string url, object content);
        /// <summary>
        /// Form-encoded overload: takes an already built FormUrlEncodedContent instead of an
        /// arbitrary object.
        /// </summary>
        Task<T> PostRequestAsync<T>(string url, FormUrlEncodedContent content);
        Task PutAsync(string urlFormat, object content, params object[] urlparameters);
        Task PutAsync(string url, object content);

        Task PutAsync(string url);
        Task<T> PutRequestAsync<T>(string url, object content);

        Task<T> PutRequestAsync<T>(string url);

        Task DeleteAsync(string eventUrl);
    }
}
