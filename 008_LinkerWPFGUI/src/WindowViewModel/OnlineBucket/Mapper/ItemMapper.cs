/*
 * Maps online Bucket query results onto BucketItem view models, either as a new item or by
 * refreshing an existing one. It also reduces the bucket's role strings to a single access level.
 * Both public methods do nothing with a null source: NewBucket returns null and UpdateBucket
 * leaves the view untouched.
 */
using Linker.Online.Model.Shared.Query;
using Linker.WPFGUI.Model.Online;

using System;

namespace Linker.WPFGUI.WindowViewModel.OnlineBucket.Mapper
{
    public static class ItemMapper
    {
        public static BucketItem NewBucket(this Bucket bucketOnline)
        {
            if (bucketOnline == null)
            {
                return null;
            }

            return new BucketItem
            {
                ID = bucketOnline.ID,
                Name = bucketOnline.Name,
                Level = ToAccessLevel(bucketOnline.Roles),
                LinkCount = bucketOnline.LinkCount,
            };
        }

        /// <summary>
        /// Copies the name, level and link count onto bucketView but leaves its ID unchanged, so
        /// pairing the bucket with the right item is up to the caller.
        /// </summary>
        public static void UpdateBucket(this Bucket bucketOnline, BucketItem bucketView)
        {
            if (bucketOnline == null)
            {
                return;
            }

            bucketView.Name = bucketOnline.Name;
            bucketView.Level = ToAccessLevel(bucketOnline.Roles);
            bucketView.LinkCount = bucketOnline.LinkCount;
        }

        /// <summary>
        /// Keeps the numerically greatest AcessLevel among the recognized roles, compared
        /// case-insensitively. Unknown roles are skipped, and with no recognized role the result is
        /// the level whose value is 0. For example, ["view", "Owner"] gives whichever of View and
        /// Owner has the greater value.
        /// </summary>
        private static BucketItem.AcessLevel ToAccessLevel(String[] roles)
        {
            var result = 0;
            foreach (var role in roles)
            {
                switch (role.ToUpper())
                {
                    case "OWNER":
                        result = Math.Max(result, (Int32)BucketItem.AcessLevel.Owner);
                        break;

                    case "UPDATE":
                        result = Math.Max(result, (Int32)BucketItem.AcessLevel.Update);
                        break;

                    case "VIEW":
                        result = Math.Max(result, (Int32)BucketItem.AcessLevel.View);
                        break;
                }
            }

            return (BucketItem.AcessLevel)result;
        }
    }
}
