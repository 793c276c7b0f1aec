/*
 * Named tag collection whose new tags get a random colour from the shared DisplayColorCollection,
 * and which accepts an edit to any property as a change.
 */
using Linker.Engine.Shared;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Structure;
using System;

namespace Linker.Engine.Collections
{
    public class TagCollection :
        NamedItemCollection<Guid, Tag>
    {
        public TagCollection() : base()
        { }

        protected override Tag CreateItem(string strName)
        {
            return (Tag.Create(strName, DisplayColorCollection.Instance.GetRandomColor()));
        }

        protected override bool OnEntryEdited(Tag item, string strChangedProperty)
        {
            return (true);
        }
    }
}
