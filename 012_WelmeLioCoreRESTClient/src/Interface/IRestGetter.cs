/*
 * Declares disposable async GET calls that return a T, addressed either by one URL or by a base
 * URL plus parameters.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace WelmeLio.Core.REST.Client.Interface
{
    public interface IRestGetter : IDisposable
    {
        Task<T> GetResponseAsync<T>(string baseUrl, params object[] urlparameters);
        Task<T> GetResponseAsync<T>(string url);
    }
}
