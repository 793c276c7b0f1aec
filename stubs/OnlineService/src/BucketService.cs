// Part of the stand-in for the online service (see Program.cs): buckets and their shares under
// api/v1/Shared/Buckets, kept per user in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Linker.Online.Constants;
using Linker.Online.Mapper.Passive.Serializer;
using Linker.Online.Model.Shared.Query;
using Linker.Online.Model.Shared.Update;
using Linker.Online.Model.Shared.User;
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using WelmeLio.Core.IO.SyncStore.Engine;
using WelmeLio.Core.IO.SyncStore.Specific;

namespace Linker.OnlineService
{
    /// <summary>
    /// Lists, adds, renames, shares and deletes buckets. The owner has the role OWNER; a share
    /// gives UPDATE or VIEW. Only the owner renames, shares and deletes.
    /// </summary>
    public class BucketService
    {
        #region Fields

        private const string _strArea = "api/v1/Shared/Buckets";

        private readonly object _objLock = new object();
        private readonly Dictionary<Guid, BucketEntry> _dictBuckets = new Dictionary<Guid, BucketEntry>();
        private readonly AccountService _accounts;
        private readonly string _strDataPath;

        #endregion

        #region Construction

        public BucketService(AccountService accounts, string dataPath)
        {
            _accounts = accounts;
            _strDataPath = dataPath;
        }

        /// <summary>
        /// The routes of 003's BucketRepository.
        /// </summary>
        public void Map(WebApplication app)
        {
            app.MapGet(_strArea, (HttpContext context) => Secure(context, account => ServiceReply.Data(
                _dictBuckets.Values.Where(bucket => RoleOf(bucket, account) != null).Select(bucket => ToQuery(bucket, account)).ToList())));

            app.MapGet($"{_strArea}/Find", (HttpContext context, string name) => Secure(context, account =>
            {
                BucketEntry found = _dictBuckets.Values.FirstOrDefault(bucket => RoleOf(bucket, account) != null && string.Equals(bucket.Name, name, StringComparison.OrdinalIgnoreCase));

                return found == null ? ServiceReply.Error(404, "BUCKETDOESNOTEXIST", "No bucket of this name") : ServiceReply.Data(ToQuery(found, account));
            }));

            app.MapGet($"{_strArea}/{{id:guid}}", (HttpContext context, Guid id) =>
                Secure(context, id, null, (bucket, account) => ServiceReply.Data(ToQuery(bucket, account))));

            app.MapGet($"{_strArea}/{{id:guid}}/Shares", (HttpContext context, Guid id) =>
                Secure(context, id, null, (bucket, account) => ServiceReply.Data(bucket.Shares.ToList())));

            app.MapPost(_strArea, (HttpContext context, BucketUpdate update) => Secure(context, account =>
            {
                if (string.IsNullOrWhiteSpace(update?.Name))
                {
                    return ServiceReply.Error(400, "VALIDATIONFAILED", "A bucket needs a name");
                }

                BucketEntry bucket = new BucketEntry { ID = Guid.NewGuid(), Name = update.Name, Owner = account.Email };
                _dictBuckets.Add(bucket.ID, bucket);

                return ServiceReply.Data(ToQuery(bucket, account));
            }));

            app.MapPut($"{_strArea}/{{id:guid}}", (HttpContext context, Guid id, BucketUpdate update) =>
                Secure(context, id, WebLynxRoles.Owner, (bucket, account) =>
                {
                    if (string.IsNullOrWhiteSpace(update?.Name))
                    {
                        return ServiceReply.Error(400, "VALIDATIONFAILED", "A bucket needs a name");
                    }

                    bucket.Name = update.Name;

                    return ServiceReply.Data(ToQuery(bucket, account));
                }));

            app.MapDelete($"{_strArea}/{{id:guid}}", (HttpContext context, Guid id) =>
                Secure(context, id, WebLynxRoles.Owner, (bucket, account) =>
                {
                    _dictBuckets.Remove(id);

                    if (Directory.Exists(Path.Combine(_strDataPath, id.ToString())))
                    {
                        Directory.Delete(Path.Combine(_strDataPath, id.ToString()), true);
                    }

                    return ServiceReply.Empty();
                }));

            app.MapPut($"{_strArea}/{{id:guid}}/Shares", (HttpContext context, Guid id, List<LynxUserShare> shares) =>
                Secure(context, id, WebLynxRoles.Owner, (bucket, account) =>
                {
                    bucket.Shares = shares.Where(share => !string.IsNullOrWhiteSpace(share?.Email))
                        .Select(share => new LynxUserShare { Email = share.Email, AllowUpdate = share.AllowUpdate })
                        .ToList();

                    return ServiceReply.Empty();
                }));
        }

        #endregion

        #region Access

        /// <summary>
        /// Runs the call for the caller of a valid Security-Token, one call at a time.
        /// </summary>
        public IResult Secure(HttpContext context, Func<UserAccount, IResult> call)
        {
            IResult error = _accounts.Identify(context, out UserAccount account);

            if (error != null)
            {
                return error;
            }

            lock (_objLock)
            {
                return call(account);
            }
        }

        /// <summary>
        /// Runs the call on a bucket the caller has a role on; with a role required, that role
        /// (or OWNER) must be the caller's.
        /// </summary>
        public IResult Secure(HttpContext context, Guid id, string roleRequired, Func<BucketEntry, UserAccount, IResult> call)
        {
            return Secure(context, account =>
            {
                if (!_dictBuckets.TryGetValue(id, out BucketEntry bucket))
                {
                    return ServiceReply.Error(404, "BUCKETDOESNOTEXIST", "No bucket with this ID");
                }

                string strRole = RoleOf(bucket, account);

                if (strRole == null)
                {
                    return ServiceReply.Error(403, "BUCKETACCESSDENIED", "The bucket is not shared with this user");
                }

                if (roleRequired != null && strRole != WebLynxRoles.Owner && strRole != roleRequired)
                {
                    return ServiceReply.Error(403, "BUCKETUPDATEDENIED", "This user may not change the bucket");
                }

                return call(bucket, account);
            });
        }

        /// <summary>
        /// Whether the caller, who has a role on the bucket, may change its records.
        /// </summary>
        public static bool MayUpdate(BucketEntry bucket, UserAccount account)
        {
            return RoleOf(bucket, account) != WebLynxRoles.View;
        }

        private static string RoleOf(BucketEntry bucket, UserAccount account)
        {
            if (string.Equals(bucket.Owner, account.Email, StringComparison.OrdinalIgnoreCase))
            {
                return WebLynxRoles.Owner;
            }

            LynxUserShare share = bucket.Shares.FirstOrDefault(entry => string.Equals(entry.Email, account.Email, StringComparison.OrdinalIgnoreCase));

            return share == null ? null : share.AllowUpdate ? WebLynxRoles.Update : WebLynxRoles.View;
        }

        /// <summary>
        /// The bucket as the caller sees it; LinkCount counts the live links of its sync store.
        /// </summary>
        private Bucket ToQuery(BucketEntry bucket, UserAccount account)
        {
            FileStore<LinkKey, LinkData> links = new FileStore<LinkKey, LinkData>(new BinaryStorageFile(_strDataPath, bucket.ID.ToString()), new LinkSerilaizerV2());

            return new Bucket
            {
                ID = bucket.ID,
                Name = bucket.Name,
                Roles = new[] { RoleOf(bucket, account) },
                LinkCount = (int)(links.FetchVersions()?.Count ?? 0)
            };
        }

        #endregion
    }
}
