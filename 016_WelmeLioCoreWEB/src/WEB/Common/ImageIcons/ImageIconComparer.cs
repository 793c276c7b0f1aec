using System;
using System.Collections.Generic;
using System.Drawing;

namespace WelmeLio.Core.WEB.Common.ImageIcons
{
    /// <summary>
    /// Orders icons so the best one for a target size comes first: an exact size, then the
    /// smallest size above the target, then the largest below it, then icons with no declared
    /// size; scalable icons rank with an exact size.
    /// </summary>
    public class ImageIconComparer : IComparer<ImageIcon>
    {
        #region Fields

        private readonly Size _sizeTarget;

        #endregion

        #region Constructors

        public ImageIconComparer(Size sizeTarget)
        {
            _sizeTarget = sizeTarget;
        }

        #endregion

        #region IComparer

        public int Compare(ImageIcon x, ImageIcon y)
        {
            return Rank(x).CompareTo(Rank(y));
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Lower is better
        /// </summary>
        private long Rank(ImageIcon icon)
        {
            if (icon == null)
            {
                return long.MaxValue;
            }
            if (icon.Scalable)
            {
                return 0;
            }
            if (icon.Sizes.Count == 0)
            {
                return int.MaxValue;
            }
            long lngBest = long.MaxValue;
            int iTarget = Math.Max(_sizeTarget.Width, _sizeTarget.Height);
            foreach (Size size in icon.Sizes)
            {
                int iSide = Math.Max(size.Width, size.Height);
                long lngRank = iSide >= iTarget
                    ? iSide - iTarget
                    : 1000000L + (iTarget - iSide);
                lngBest = Math.Min(lngBest, lngRank);
            }
            return lngBest;
        }

        #endregion
    }
}
