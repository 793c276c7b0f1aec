/*
 * Orders bucket shares by their email addresses, ignoring case under the current culture's rules.
 */
using System;
using Linker.WPFGUI.Model.Online;
using System.Collections.Generic;

namespace Linker.WPFGUI.Model.Comparer
{
    public class BucketShareComparer : IComparer<BucketShare>
    {

        public int Compare(BucketShare x, BucketShare y)
        {
            // Null emails sort before any other email, and two null emails compare equal.
            return String.Compare(x.Email, y.Email, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
