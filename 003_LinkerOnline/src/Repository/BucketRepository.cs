/*
 * Wraps the shared bucket REST endpoints under one base path: listing all buckets, fetching one by
 * ID, finding one by name, reading and replacing its shares, and adding, updating and deleting
 * buckets. Each call builds a fresh getter or writer over the secure client's remote client,
 * awaits one request and disposes the helper when the request completes, so no request state lives
 * between calls. Bucket IDs go into paths as Guid text, which is hex digits and hyphens and needs
 * no escaping.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Linker.Online.Model.Shared.Query;
using Linker.Online.Model.Shared.Update;
using Linker.Online.Model.Shared.User;
using Linker.Online.Service;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Client.Service;
using WelmeLio.Core.WEB.Common;

namespace Linker.Online.Repository
{
  public class BucketRepository
  {
    private readonly WebLynxSecureClient _onlineClient;
    private const string _areaBaseBuckets = "api/v1/Shared/Buckets";

    /// <summary>
    /// Internal, so code outside the assembly reaches a repository through
    /// WebLynxSecureClient.Buckets. It keeps the client rather than its remote client, so GetClient
    /// is read on every call, and after the client is disposed that read yields null.
    /// </summary>
    internal BucketRepository(WebLynxSecureClient onlineClient)
    {
      _onlineClient = onlineClient;
    }

    public async Task<List<Bucket>> BucketsList()
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<List<Bucket>>(_areaBaseBuckets);
      }
    }

    public async Task<Bucket> BucketFetch(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<Bucket>($"{_areaBaseBuckets}/{bucketId}");
      }
    }

    public async Task<Bucket> BucketFind(string name)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        // The name is passed through URLHelper.UrlEncode before it joins the query string, unlike
        // the Guid IDs used elsewhere.
        return await restGetter.GetResponseAsync<Bucket>($"{_areaBaseBuckets}/Find?name={URLHelper.UrlEncode(name)}");
      }
    }

    public async Task<List<LynxUserShare>> BucketListShares(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<List<LynxUserShare>>($"{_areaBaseBuckets}/{bucketId}/Shares");
      }
    }

    /// <summary>
    /// POSTs the update model to the collection path and returns the Bucket the server sends back.
    /// </summary>
    public async Task<Bucket> BucketAdd(BucketUpdate value)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        return await restWriter.PostRequestAsync<Bucket>(_areaBaseBuckets, value);
      }
    }

    /// <summary>
    /// PUTs the update model to the bucket's own path and returns the Bucket the server sends back.
    /// </summary>
    public async Task<Bucket> BucketUpdate(Guid bucketId, BucketUpdate value)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        return await restWriter.PutRequestAsync<Bucket>($"{_areaBaseBuckets}/{bucketId}", value);
      }
    }

    public async Task BucketDelete(Guid bucketId)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        await restWriter.DeleteAsync($"{_areaBaseBuckets}/{bucketId}");
      }
    }

    /// <summary>
    /// Sends the whole share list with PUT to the bucket's Shares path and returns no value.
    /// </summary>
    public async Task BucketShare(Guid bucketId, List<LynxUserShare> value)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        await restWriter.PutAsync($"{_areaBaseBuckets}/{bucketId}/Shares", value);
      }
    }
  }
}
