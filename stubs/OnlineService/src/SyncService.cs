// Part of the stand-in for the online service (see Program.cs): the v2 binary sync under API/V2/Sync.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Linker.Online.Mapper.Passive;
using Linker.Online.Mapper.Passive.Serializer;
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using Linker.Online.Model.Sync.Passive.Summary;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using WelmeLio.Core.IO.SyncStore.Errors;

namespace Linker.OnlineService
{
    /// <summary>
    /// The routes of 003's SynchronisationRepositoryPassive: a PUT per record kind that takes the
    /// pushed record stream and answers with the server's, the versions per kind and the summary.
    /// </summary>
    public class SyncService
    {
        #region Fields

        private const string _strArea = "API/V2/Sync/Buckets";

        private readonly BucketService _buckets;
        private readonly SyncKind<LocationKey, TagPageData> _kindTagPages;
        private readonly SyncKind<LocationKey, FolderPageData> _kindFolderPages;
        private readonly Dictionary<string, ISyncKind> _dictKinds;

        #endregion

        #region Construction

        public SyncService(BucketService buckets, string dataPath)
        {
            _buckets = buckets;
            _kindTagPages = new SyncKind<LocationKey, TagPageData>(dataPath, new TagPageSerilaizerV2());
            _kindFolderPages = new SyncKind<LocationKey, FolderPageData>(dataPath, new FolderPageSerilaizerV2());
            _dictKinds = new Dictionary<string, ISyncKind>(StringComparer.OrdinalIgnoreCase)
            {
                { "Tags", new SyncKind<Guid, TagData>(dataPath, new TagSerilaizerV2()) },
                { "TagPages", _kindTagPages },
                { "Folders", new SyncKind<Guid, FolderData>(dataPath, new FolderSerilaizerV2()) },
                { "FolderPages", _kindFolderPages },
                { "Links", new SyncKind<LinkKey, LinkData>(dataPath, new LinkSerilaizerV2()) },
                { "LinkNotes", new SyncKind<long, LinkNoteData>(dataPath, new LinkNoteSerilaizerV2()) }
            };
        }

        public void Map(WebApplication app)
        {
            app.MapGet($"{_strArea}/{{id:guid}}/Summary", (HttpContext context, Guid id) =>
                _buckets.Secure(context, id, null, (bucket, account) => ServiceReply.Data(new BucketSummary
                {
                    Tags = Locations(_kindTagPages.FetchIDs(id)),
                    Folders = Locations(_kindFolderPages.FetchIDs(id))
                })));

            app.MapGet($"{_strArea}/{{id:guid}}/{{kind}}/Versions", (HttpContext context, Guid id, string kind) =>
                _buckets.Secure(context, id, null, (bucket, account) => _dictKinds.TryGetValue(kind, out ISyncKind syncKind)
                    ? ServiceReply.Data(syncKind.Versions(id).ToDomain())
                    : ServiceReply.Error(404, "NOTFOUND", "No such record kind")));

            app.MapPut($"{_strArea}/{{id:guid}}/{{kind}}", async (HttpContext context, Guid id, string kind, ulong maxServerVersion) =>
            {
                // The record reader needs whole reads, so the body is taken in full first.
                MemoryStream pushed = new MemoryStream();
                await context.Request.Body.CopyToAsync(pushed);
                pushed.Position = 0;

                return _buckets.Secure(context, id, null, (bucket, account) => Exchange(kind, id, pushed, maxServerVersion, bucket, account));
            });
        }

        #endregion

        #region Methods

        private IResult Exchange(string kind, Guid id, MemoryStream pushed, ulong maxServerVersion, BucketEntry bucket, UserAccount account)
        {
            if (!_dictKinds.TryGetValue(kind, out ISyncKind syncKind))
            {
                return ServiceReply.Error(404, "NOTFOUND", "No such record kind");
            }

            try
            {
                MemoryStream reply = syncKind.Exchange(id, pushed, maxServerVersion, BucketService.MayUpdate(bucket, account));

                return reply == null
                    ? ServiceReply.Error(403, "BUCKETUPDATEDENIED", "This user may not change the bucket")
                    : Results.Bytes(reply.ToArray(), "application/octet-stream");
            }
            catch (Exception ex) when (ex is DataCorruptException || ex is EndOfStreamException)
            {
                return ServiceReply.Error(400, "DATAINVALID", "The record stream can not be read");
            }
        }

        /// <summary>
        /// Page ID range and count per tag or folder.
        /// </summary>
        private static List<LocationSummary> Locations(List<LocationKey> keys)
        {
            return keys.GroupBy(key => key.LocationID)
                .Select(group => new LocationSummary
                {
                    LocationID = group.Key,
                    PageIDMax = group.Max(key => key.PageID),
                    PageIDMin = group.Min(key => key.PageID),
                    PageIDCount = group.Count()
                })
                .ToList();
        }

        #endregion
    }
}
