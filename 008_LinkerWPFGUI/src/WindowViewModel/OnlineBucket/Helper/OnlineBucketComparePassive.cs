/*
 * Scores how closely an online bucket's tag and folder summaries match a local sync summary, as a
 * percentage with one decimal, or null when either side has no entries. Entries are paired by
 * LocationID. CompareGroup splits the shared IDs into same, similar and count-mismatched groups.
 * CompareBucket weights these 1, 0.75 and 0.5 over the larger side's count and blends tags and
 * folders by each one's share of items.
 */
using Linker.Online.Model.Sync.Passive.Summary;
using Linker.Storage.Contract.Model.Sync.Version;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Linker.WPFGUI.WindowViewModel.OnlineBucket.Helper
{
    public static class OnlineBucketComparePassive
    {
        public static decimal? CompareBucket(BucketSummary bucketSummary, SummarySync summarySync)
        {
            // One empty side yields null here rather than 0, so callers must handle a missing
            // score.
            if ((bucketSummary.Tags.Count == 0 && bucketSummary.Folders.Count == 0) || (summarySync.Tags.Count == 0 && summarySync.Folders.Count == 0))
            {
                return null;
            }

            var sameTags = CompareGroup(bucketSummary.Tags, summarySync.Tags, out var bothTagsWithSameName, out var bothTagsWithSimilarName);
            var sameFolders = CompareGroup(bucketSummary.Folders, summarySync.Folders, out var bothFoldersWithSameName, out var bothFoldersWithSimilarName);

            var tagCount = Math.Max(bucketSummary.Tags.Count, summarySync.Tags.Count);
            var folderCount = Math.Max(bucketSummary.Folders.Count, summarySync.Folders.Count);

            // The guard leaves at least one entry, so sum is at least 1. For example, 2 tags on
            // each side with one same and one similar, plus 2 unshared folders on each side, gives
            // weights of 0.5 each and a tag score of 0.875, for a result of 43.8.
            var sum = (tagCount + folderCount);
            var tagweight = (decimal)tagCount / sum;
            var folderweight = (decimal)folderCount / sum;
            var tagScore = tagCount == 0 ? 0m : ((decimal)bothTagsWithSameName / tagCount) + ((decimal)bothTagsWithSimilarName / tagCount) * 0.75m + ((decimal)sameTags / tagCount) * 0.5m;
            var folderScore = folderCount == 0 ? 0m : ((decimal)bothFoldersWithSameName / folderCount) + ((decimal)bothFoldersWithSimilarName / folderCount) * 0.75m + ((decimal)sameFolders / folderCount) * 0.5m;
            // Scales to 0 to 100 and rounds to one place with the default midpoint-to-even rule,
            // so 43.75 becomes 43.8.
            return Math.Round((tagScore * tagweight + folderScore * folderweight) * 100, 1);
        }

        private static int CompareGroup(List<LocationSummary> bucketSummary, List<LocationSummarySync> summarySync, out int sameCount, out int similarCount)
        {
            // Duplicate IDs collapse to one entry, and with duplicates only the first entry on
            // each side is compared below.
            var summaryLinkIDs = new HashSet<Guid>(bucketSummary.Select(tag => tag.LocationID));
            sameCount = 0;
            similarCount = 0;
            summaryLinkIDs.IntersectWith(summarySync.Select(tag => tag.LocationID));

            foreach (var elementName in summaryLinkIDs)
            {
                var serverLocationSummary = bucketSummary.FirstOrDefault(element => element.LocationID == elementName);
                var clientLocationSummary = summarySync.FirstOrDefault(element => element.LocationID == elementName);
                // Page counts must be equal before the minimum or maximum page IDs are checked;
                // otherwise the ID falls into the returned remainder.
                if (serverLocationSummary != null && clientLocationSummary != null && serverLocationSummary.PageIDCount == clientLocationSummary.PageIDCount)
                {
                    if (serverLocationSummary.PageIDMax == clientLocationSummary.PageIDMax || serverLocationSummary.PageIDMin == clientLocationSummary.PageIDMin)
                    {
                        sameCount++;
                    }
                    else
                    {
                        similarCount++;
                    }
                }
            }

            return summaryLinkIDs.Count - sameCount - similarCount;
        }

    }
}
