/*
 * Calls the V2 sync endpoints for a single bucket. Each of tags, tag pages, folders, folder pages,
 * links and link notes has two calls. A version query GETs a BlockVersion from the entity's
 * Versions subpath. A sync call PUTs a caller-supplied change stream to the entity path with
 * maxServerVersion in the query and hands back the server's response stream. A summary read
 * returns the Passive BucketSummary of page ID ranges per location. Each call creates and disposes
 * its own helper over the secure client's remote client, so nothing is cached between requests.
 */
using System.IO;
using System.Threading.Tasks;
using Linker.Online.Service;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Client.Service;
using Linker.Online.Model.Sync.Passive.Summary;
using System;
using Linker.Online.Model.Sync.Passive.Common;
using BinaryWriter = WelmeLio.Core.REST.Client.Service.BinaryWriter;

namespace Linker.Online.Repository
{
  public class SynchronisationRepositoryPassive
  {
    private readonly WebLynxSecureClient _onlineClient;
    /// <summary>
    /// The version segment and casing differ from the active repository's base path.
    /// </summary>
    private const string _areaBase = "API/V2/Sync";

    /// <summary>
    /// Internal, so callers outside the assembly get an instance through
    /// WebLynxSecureClient.SynchronisationPassive.
    /// </summary>
    internal SynchronisationRepositoryPassive(WebLynxSecureClient onlineClient)
    {
      _onlineClient = onlineClient;
    }



    /// <summary>
    /// Returns the Passive BucketSummary, which gives page ID minimum, maximum and count per
    /// location Guid.
    /// </summary>
    public async Task<BucketSummary> BucketFetchSummary(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<BucketSummary>($"{_areaBase}/Buckets/{bucketId}/Summary");
      }
    }



    /// <summary>
    /// GETs the Versions subpath beneath Tags and returns its BlockVersion: a count plus optional
    /// minimum, check and maximum versions.
    /// </summary>
    public async Task<BlockVersion> TagsGetVersion(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<BlockVersion>($"{_areaBase}/Buckets/{bucketId}/Tags/Versions");
      }
    }

    /// <summary>
    /// The caller's stream is the PUT body, and maxServerVersion goes into the query as plain
    /// digits, e.g. 42 gives ?maxServerVersion=42. The stream the server returns is handed back
    /// unparsed for the caller to read.
    /// </summary>
    public async Task<Stream> TagsSyncChanged(Guid bucketId, Stream streamChanges, ulong maxServerVersion)
    {
      using (IBinaryWriter restGetter = new BinaryWriter(_onlineClient.GetClient()))
      {
        return await restGetter.PutStreamAsync($"{_areaBase}/Buckets/{bucketId}/Tags?maxServerVersion={maxServerVersion}", streamChanges);
      }
    }



    /// <summary>
    /// Same version query as tags, on the TagPages Versions subpath.
    /// </summary>
    public async Task<BlockVersion> TagPagesGetVersion(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<BlockVersion>($"{_areaBase}/Buckets/{bucketId}/TagPages/Versions");
      }
    }

    /// <summary>
    /// Same stream exchange as tags, on the TagPages path.
    /// </summary>
    public async Task<Stream> TagPagesSyncChanged(Guid bucketId, Stream streamChanges, ulong maxServerVersion)
    {
      using (IBinaryWriter restGetter = new BinaryWriter(_onlineClient.GetClient()))
      {
        return await restGetter.PutStreamAsync($"{_areaBase}/Buckets/{bucketId}/TagPages?maxServerVersion={maxServerVersion}", streamChanges);
      }
    }



    /// <summary>
    /// Same version query, on the Folders Versions subpath.
    /// </summary>
    public async Task<BlockVersion> FoldersGetVersion(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<BlockVersion>($"{_areaBase}/Buckets/{bucketId}/Folders/Versions");
      }
    }

    /// <summary>
    /// Same stream exchange, on the Folders path.
    /// </summary>
    public async Task<Stream> FoldersSyncChanged(Guid bucketId, Stream streamChanges, ulong maxServerVersion)
    {
      using (IBinaryWriter restGetter = new BinaryWriter(_onlineClient.GetClient()))
      {
        return await restGetter.PutStreamAsync($"{_areaBase}/Buckets/{bucketId}/Folders?maxServerVersion={maxServerVersion}", streamChanges);
      }
    }



    /// <summary>
    /// Same version query, on the FolderPages Versions subpath.
    /// </summary>
    public async Task<BlockVersion> FolderPagesGetVersion(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<BlockVersion>($"{_areaBase}/Buckets/{bucketId}/FolderPages/Versions");
      }
    }

    /// <summary>
    /// Same stream exchange, on the FolderPages path.
    /// </summary>
    public async Task<Stream> FolderPagesSyncChanged(Guid bucketId, Stream streamChanges, ulong maxServerVersion)
    {
      using (IBinaryWriter restGetter = new BinaryWriter(_onlineClient.GetClient()))
      {
        return await restGetter.PutStreamAsync($"{_areaBase}/Buckets/{bucketId}/FolderPages?maxServerVersion={maxServerVersion}", streamChanges);
      }
    }



    /// <summary>
    /// Same version query, on the Links Versions subpath.
    /// </summary>
    public async Task<BlockVersion> LinksGetVersion(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<BlockVersion>($"{_areaBase}/Buckets/{bucketId}/Links/Versions");
      }
    }

    /// <summary>
    /// Same stream exchange, on the Links path.
    /// </summary>
    public async Task<Stream> LinksSyncChanged(Guid bucketId, Stream streamChanges, ulong maxServerVersion)
    {
      using (IBinaryWriter restGetter = new BinaryWriter(_onlineClient.GetClient()))
      {
        return await restGetter.PutStreamAsync($"{_areaBase}/Buckets/{bucketId}/Links?maxServerVersion={maxServerVersion}", streamChanges);
      }
    }



    /// <summary>
    /// Same version query, on the LinkNotes Versions subpath, an entity kind with no counterpart in
    /// the active repository.
    /// </summary>
    public async Task<BlockVersion> LinkNotesGetVersion(Guid bucketId)
    {
      using (IRestGetter restGetter = new RestGetter(_onlineClient.GetClient()))
      {
        return await restGetter.GetResponseAsync<BlockVersion>($"{_areaBase}/Buckets/{bucketId}/LinkNotes/Versions");
      }
    }

    /// <summary>
    /// Same stream exchange, on the LinkNotes path.
    /// </summary>
    public async Task<Stream> LinkNotesSyncChanged(Guid bucketId, Stream streamChanges, ulong maxServerVersion)
    {
      using (IBinaryWriter restGetter = new BinaryWriter(_onlineClient.GetClient()))
      {
        return await restGetter.PutStreamAsync($"{_areaBase}/Buckets/{bucketId}/LinkNotes?maxServerVersion={maxServerVersion}", streamChanges);
      }
    }

  }
}
