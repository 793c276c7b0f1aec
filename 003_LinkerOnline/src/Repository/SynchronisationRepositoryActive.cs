/*
 * Calls the v1 sync endpoints for a single bucket. Besides a summary read, each of tags, tag
 * pages, folders, folder pages and links has a pair of calls on one shared path: a delta push with
 * PUT and a change fetch with GET. Every call opens a new getter or writer over the owning secure
 * client's remote client and disposes it once the request completes. Fetches pass maxServerVersion
 * and changeCount as query values; this class neither checks them nor interprets them.
 */
using System;
using System.Threading.Tasks;
using Linker.Online.Model.Sync.Active.Folder;
using Linker.Online.Model.Sync.Active.FolderPage;
using Linker.Online.Model.Sync.Active.Link;
using Linker.Online.Model.Sync.Active.Summary;
using Linker.Online.Model.Sync.Active.Tag;
using Linker.Online.Model.Sync.Active.TagPage;
using Linker.Online.Service;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Client.Service;

namespace Linker.Online.Repository
{
  public class SynchronisationRepositoryActive
  {
    private readonly WebLynxSecureClient _onlineClient;
    /// <summary>
    /// Relative base path shared by every request in this class.
    /// </summary>
    private const string _areaBase = "api/v1/Sync";

    /// <summary>
    /// Internal, so callers outside the assembly get an instance through
    /// WebLynxSecureClient.SynchronisationActive.
    /// </summary>
    internal SynchronisationRepositoryActive(WebLynxSecureClient onlineClient)
    {
      _onlineClient = onlineClient;
    }

    /// <summary>
    /// Returns the Active BucketSummary, with named locations and block versions, not the Passive
    /// type of the same name.
    /// </summary>
    public async Task<BucketSummary> BucketFetchSummary(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<BucketSummary>($"{_areaBase}/Buckets/{bucketId}/Summary");
      }
    }

    /// <summary>
    /// PUTs the TagSync body to the bucket's Tags path and returns no value.
    /// </summary>
    public async Task TagsSyncDelta(Guid bucketId, TagSync value)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        await restWriter.PutAsync($"{_areaBase}/Buckets/{bucketId}/Tags", value);
      }
    }

    /// <summary>
    /// GETs from the same Tags path as the push. The numbers are interpolated as plain digits, e.g.
    /// maxServerVersion 42 and changeCount 100 give ?maxServerVersion=42&amp;changeCount=100.
    /// </summary>
    public async Task<TagSync> TagsFetchChanged(Guid bucketId, ulong maxServerVersion, int changeCount)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<TagSync>($"{_areaBase}/Buckets/{bucketId}/Tags?maxServerVersion={maxServerVersion}&changeCount={changeCount}");
      }
    }

    /// <summary>
    /// Same push pattern as tags, sending a TagPageSync to the TagPages path.
    /// </summary>
    public async Task TagPagesSyncDelta(Guid bucketId, TagPageSync value)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        await restWriter.PutAsync($"{_areaBase}/Buckets/{bucketId}/TagPages", value);
      }
    }

    /// <summary>
    /// Same fetch pattern as tags on the TagPages path, returning a TagPageSync.
    /// </summary>
    public async Task<TagPageSync> TagPagesFetchChanged(Guid bucketId, ulong maxServerVersion, int changeCount)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<TagPageSync>($"{_areaBase}/Buckets/{bucketId}/TagPages?maxServerVersion={maxServerVersion}&changeCount={changeCount}");
      }
    }

    /// <summary>
    /// Same push pattern, sending a FolderSync to the Folders path.
    /// </summary>
    public async Task FoldersSyncDelta(Guid bucketId, FolderSync value)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        await restWriter.PutAsync($"{_areaBase}/Buckets/{bucketId}/Folders", value);
      }
    }

    /// <summary>
    /// Same fetch pattern on the Folders path, returning a FolderSync.
    /// </summary>
    public async Task<FolderSync> FoldersFetchChanged(Guid bucketId, ulong maxServerVersion, int changeCount)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<FolderSync>($"{_areaBase}/Buckets/{bucketId}/Folders?maxServerVersion={maxServerVersion}&changeCount={changeCount}");
      }
    }

    /// <summary>
    /// Same push pattern, sending a FolderPageSync to the FolderPages path.
    /// </summary>
    public async Task FolderPagesSyncDelta(Guid bucketId, FolderPageSync value)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        await restWriter.PutAsync($"{_areaBase}/Buckets/{bucketId}/FolderPages", value);
      }
    }

    /// <summary>
    /// Same fetch pattern on the FolderPages path, returning a FolderPageSync.
    /// </summary>
    public async Task<FolderPageSync> FolderPagesFetchChanged(Guid bucketId, ulong maxServerVersion, int changeCount)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<FolderPageSync>($"{_areaBase}/Buckets/{bucketId}/FolderPages?maxServerVersion={maxServerVersion}&changeCount={changeCount}");
      }
    }

    /// <summary>
    /// Same push pattern, sending a LinkSync, whose changes carry string-keyed link references, to
    /// the Links path.
    /// </summary>
    public async Task LinksSyncDelta(Guid bucketId, LinkSync value)
    {
      using (IRestWriter restWriter = new RestWriter(_onlineClient.GetClient()))
      {
        await restWriter.PutAsync($"{_areaBase}/Buckets/{bucketId}/Links", value);
      }
    }

    /// <summary>
    /// Same fetch pattern on the Links path, returning a LinkSync.
    /// </summary>
    public async Task<LinkSync> LinksFetchChanged(Guid bucketId, ulong maxServerVersion, int changeCount)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<LinkSync>($"{_areaBase}/Buckets/{bucketId}/Links?maxServerVersion={maxServerVersion}&changeCount={changeCount}");
      }
    }
  }
}
