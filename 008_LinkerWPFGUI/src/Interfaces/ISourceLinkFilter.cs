/*
 * Filter settings that a link source exposes for narrowing its links: a Search string with an
 * ApplyAll flag, an optional OnlineState, a RatingMin to RatingMax range, and tags to include or
 * exclude. Only Enabled can be set from outside; HaveFilter and FilterActive are read-only flags,
 * and Reset is the single operation.
 */
using Linker.Engine.Model;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Constant;

using System.Collections.Generic;

namespace Linker.WPFGUI.Interfaces
{
    public interface ISourceLinkFilter : ISourceLink
    {
        #region - General

        bool Enabled { get; set; }

        bool HaveFilter { get; }
        bool FilterActive { get; }
        #endregion

        #region - Search

        string Search { get; }
        bool ApplyAll { get; }
        #endregion

        #region - Restrictions - Link State
        OnlineState? OnlineState { get; }
        #endregion

        #region - Restrictions - Rating
        int RatingMin { get; }
        int RatingMax { get; }
        #endregion

        #region - Restrictions - Tags
        IEnumerable<Tag> TagsInclude { get; }
        IEnumerable<Tag> TagsExclude { get; }
        #endregion

        #region - Reset

        void Reset();
        #endregion
    }
}
