/*
 * Applies one tag operation with a fixed list of tag names to each matching link: names resolve to
 * tag IDs in the current location, which are then added to, replace, are removed from, or clear
 * the link's tag set.
 */
using Linker.Engine.AutoFile.Rules;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Model;
using System;
using System.Collections.Generic;

namespace Linker.Engine.AutoFile.RuleProcessors
{
    public class Processor_LinkTag :
        Processor_Base
    {
        readonly HashSet<string> _tagsFile;
        readonly TagOperation _tagOperation;

        public Processor_LinkTag(Rule_LinkTag rbBuild) : base(rbBuild)
        {
            // Copying into a set drops duplicate names.
            _tagsFile = new HashSet<string>(rbBuild.TagsFile);
            _tagOperation = rbBuild.Operation;

            Initialize();
        }

        void Initialize()
        {
        }

        public override void ApplyFilling(ContextLocation contextLocation, ContextLink contextLink)
        {
            HashSet<Guid> tagIDs = ResolveTagIDs(contextLocation);

            switch (_tagOperation)
            {
                case TagOperation.Tag:
                    contextLink.LinkTags.UnionWith(tagIDs);
                    break;

                case TagOperation.TagRemoveOthers:
                    // Replaces every existing tag, e.g. tags {x, y} with target {z} become {z}.
                    contextLink.LinkTags.Clear();
                    contextLink.LinkTags.UnionWith(tagIDs);
                    break;

                case TagOperation.Remove:
                    // Tags not named in the rule are left on the link.
                    contextLink.LinkTags.ExceptWith(tagIDs);
                    break;

                case TagOperation.RemoveAll:
                    contextLink.LinkTags.Clear();
                    break;
            }
        }

        HashSet<Guid> ResolveTagIDs(ContextLocation contextLocation)
        {
            HashSet<Guid> tagIDs = new HashSet<Guid>();
            // Only Remove looks names up with create set to false; a name that resolves to null
            // adds no ID.
            bool bCreate = _tagOperation != TagOperation.Remove;

            foreach (var tagName in _tagsFile)
            {
                Tag tag = contextLocation.GetTag(tagName, bCreate);

                if (tag != null)
                {
                    tagIDs.Add(tag.ID);
                }
            }

            return (tagIDs);
        }
    }
}
