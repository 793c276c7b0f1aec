/*
 * Named tag collection like TagCollection: new tags get a random colour from the shared
 * DisplayColorCollection, but only some edits are accepted.
 */
using Linker.Engine.Shared;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Structure;
using System;

namespace Linker.Engine.Collections
{
    public class TagCollectionSync :
        NamedItemCollection<Guid, Tag>
    {
        public TagCollectionSync() : base()
        { }

        protected override Tag CreateItem(string strName)
        {
            return (Tag.Create(strName, DisplayColorCollection.Instance.GetRandomColor()));
        }

        /// <summary>
        /// Only name and colour edits count; other edits return false.
        /// </summary>
        protected override bool OnEntryEdited(Tag item, string strChangedProperty)
        {
            // Using nameof keeps these cases in step with the property names if those properties
            // are renamed.
            switch (strChangedProperty)
            {
                case nameof(Tag.Name):
                case nameof(Tag.DisplayColor):
                    return (true);

                default:
                    return (false);
            }
        }
    }
}
