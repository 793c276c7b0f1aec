/*
 * Scores how closely an online bucket's tag and folder summaries match a local sync summary, as a
 * decimal from 0 to 1 cut to two places. CompareBucket calls CompareGroup once for tags and once
 * for folders. Each call pairs entries by name and splits the shared names into same, similar and
 * version-mismatched counts. CompareBucket weights those counts 1, 0.75 and 0.5 over the larger
 * side's count, then blends the two groups by each one's share of items.
 */
using Linker.Online.Model.Sync.Active.Summary;
using Linker.Storage.Contract.Model.Sync.Version;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Linker.WPFGUI.WindowViewModel.OnlineBucket.Helper
{
    public static class OnlineBucketCompareActive
    {
        public static Decimal CompareBucket(BucketSummary bucketSummary, SummarySync summarySync)
        {
            // Two empty sides score a full 1.0; one empty side shares nothing and scores 0.
            if ((bucketSummary.Tags.Count == 0 && bucketSummary.Folders.Count == 0) && (summarySync.Tags.Count == 0 && summarySync.Folders.Count == 0))
            {
                return 1.0m;
            }

            var sameTags = CompareGroup(bucketSummary.Tags, summarySync.Tags, out var bothTagsWithSameName, out var bothTagsWithSimilarName);
            var sameFolders = CompareGroup(bucketSummary.Folders, summarySync.Folders, out var bothFoldersWithSameName, out var bothFoldersWithSimilarName);

            // Dividing by the larger count lets unmatched entries on either side lower the score.
            // For example, 4 tags against 2, with 1 same and 1 similar and no folders, gives 1/4 +
            // 0.75/4 = 0.4375.
            var tagCount = Math.Max(bucketSummary.Tags.Count, summarySync.Tags.Count);
            var folderCount = Math.Max(bucketSummary.Folders.Count, summarySync.Folders.Count);

            var sum = (tagCount + folderCount);
            var tagweight = (decimal)tagCount / sum;
            var folderweight = (decimal)folderCount / sum;
            var tagScore = tagCount == 0 ? 0m : ((decimal)bothTagsWithSameName / tagCount) + ((decimal)bothTagsWithSimilarName / tagCount) * 0.75m + ((decimal)sameTags / tagCount) * 0.5m;
            var folderScore = folderCount == 0 ? 0m : ((decimal)bothFoldersWithSameName / folderCount) + ((decimal)bothFoldersWithSimilarName / folderCount) * 0.75m + ((decimal)sameFolders / folderCount) * 0.5m;
            // Truncates rather than rounds to two places, so 0.4375 becomes 0.43.
            return Decimal.Truncate((tagScore * tagweight + folderScore * folderweight) * 100) / 100;
        }

        private static int CompareGroup(List<LocationSummary> bucketSummary, List<Linker.Storage.Contract.Model.Sync.Version.LocationSummarySync> summarySync, out int sameCount, out int similarCount)
        {
            // Names are compared with default case-sensitive string equality, and duplicate names
            // collapse to one entry.
            var summaryLinkNames = new HashSet<String>(bucketSummary.Select(tag => tag.Name));
            sameCount = 0;
            similarCount = 0;
            summaryLinkNames.IntersectWith(summarySync.Select(tag => tag.Name));

            foreach (var elementName in summaryLinkNames)
            {
                // With duplicate names, only the first entry on each side is compared.
                var serverLocationSummary = bucketSummary.FirstOrDefault(element => element.Name == elementName);
                var clientLocationSummary = summarySync.FirstOrDefault(element => element.Name == elementName);
                // A shared name whose check version differs counts as neither same nor similar, so
                // it ends up in the returned remainder.
                if (serverLocationSummary != null && clientLocationSummary != null && serverLocationSummary.VersionBlock.CheckVersion == clientLocationSummary.CheckServerVersion)
                {
                    // A match on either the minimum or the maximum version is enough to count as
                    // same.
                    var check = (serverLocationSummary.VersionBlock.MinVersion == clientLocationSummary.MinServerVersion ||
                      serverLocationSummary.VersionBlock.MaxVersion == clientLocationSummary.MaxServerVersion);
                    if (check)
                    {
                        sameCount++;
                    }
                    else
                    {
                        similarCount++;
                    }
                }
            }

            return summaryLinkNames.Count - sameCount - similarCount;
        }

    }
}
