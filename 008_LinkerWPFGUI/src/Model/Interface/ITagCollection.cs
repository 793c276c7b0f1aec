/*
 * A minimal tag list contract: add a Tag, and find it or its index by predicate.
 */
using System;

using Linker.Storage.Contract.Model;

namespace Linker.WPFGUI.Model.Interface
{

    public interface ITagCollection
    {
        int Add(Tag itemRet);

        Tag Find(Func<Tag, bool> func);

        int IndexOf(Func<Tag, bool> func);
    }
}
