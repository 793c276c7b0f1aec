/*
 * Turns a flat LinkExCollection into a named tree rooted at a "Home" node, with children keyed by
 * page URL at each level. When folders are included, a link with folders is copied once per folder
 * and placed under the node for that folder path. Otherwise every link goes directly under the
 * root. Copies that meet at the same node and URL are merged into one entry.
 */
using System.Collections.Generic;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.TreeNamed;

namespace Linker.Engine.Exchange.Common
{
    public class LinkExShaper
    {
        private readonly bool _bInlcudeFolders;

        public LinkExShaper(bool bInlcudeFolders)
        {
            _bInlcudeFolders = bInlcudeFolders;
        }

        public bool InlcudeFolders => _bInlcudeFolders;

        public TreeRoot<LinkEx> Transform(LinkExCollection linkExCollection)
        {
            TreeRoot<LinkEx> anchorTree = new TreeRoot<LinkEx>("Home");

            foreach (LinkEx linkEx in linkExCollection)
            {
                if (_bInlcudeFolders && linkEx.Folders.Count > 0)
                {
                    foreach(string strFolder in linkEx.Folders)
                    {
                        // The copy drops the source folders, so each placed copy carries only the
                        // one folder it is filed under.
                        LinkEx linkCopy = new LinkEx(linkEx, false);
                        linkCopy.Folders.Add(strFolder);

                        AddItem(anchorTree.EnsurePath(strFolder), linkCopy);
                    }
                } else {
                    LinkEx linkCopy = new LinkEx(linkEx, false);

                    AddItem(anchorTree, linkCopy);
                }
            }

            return anchorTree;
        }

        private void AddItem(TreeLeaf<LinkEx> leafTarget, LinkEx linkEx)
        {
            // Children.Add keyed by URL can hand back a leaf that already holds an item. In that
            // case the newer copy's name wins, and its folders, tags and metadata are merged into
            // the existing item.
            TreeLeaf<LinkEx> childLeaf = leafTarget.Children.Add(linkEx.PageURL);
            if (childLeaf.Item == null)
            {
                childLeaf.Item = linkEx;
            } else {
                childLeaf.Item.Name = linkEx.Name;
                childLeaf.Item.Folders.Add(linkEx.Folders);
                childLeaf.Item.Tags.Add(linkEx.Tags);
                childLeaf.Item.MetaData.AddRange(linkEx.MetaData);
            }
        }
    }
}
