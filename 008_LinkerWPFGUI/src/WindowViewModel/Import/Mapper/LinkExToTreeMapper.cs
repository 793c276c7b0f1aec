using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Engine.Exchange.Model;
using Linker.WPFGUI.WindowViewModel.Import.Component;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace Linker.WPFGUI.WindowViewModel.Import.Mapper
{
  /// <summary>
  /// Builds the import preview from the extracted links: one folder per path, links ticked.
  /// </summary>
  public static class LinkExToTreeMapper
  {
    /// <summary>
    /// Copies each link (without its folders unless bIncludeFolders) and files it under each of
    /// its folders, under the site and directory of its URL when bUseLinkPath, or under the root
    /// (an empty path). Folders come in path order.
    /// </summary>
    public static List<LinkAnchorFolder> Transform(LinkExCollection links, bool bIncludeFolders, bool bUseLinkPath)
    {
      SortedDictionary<string, LinkAnchorFolder> dictFolders = new SortedDictionary<string, LinkAnchorFolder>(StringComparer.OrdinalIgnoreCase);

      if (links == null)
        return new List<LinkAnchorFolder>();

      foreach (LinkEx link in links)
      {
        LinkEx linkCopy = new LinkEx(link, bIncludeFolders);

        foreach (string strPath in _Paths(linkCopy, bUseLinkPath))
        {
          if (!dictFolders.TryGetValue(strPath, out LinkAnchorFolder folder))
          {
            folder = new LinkAnchorFolder(strPath);
            dictFolders.Add(strPath, folder);
          }
          folder.Links.Add(new ItemCheck<LinkEx>(linkCopy) { IsChecked = true });
        }
      }

      return dictFolders.Values.ToList();
    }

    private static IEnumerable<string> _Paths(LinkEx link, bool bUseLinkPath)
    {
      if (bUseLinkPath && Uri.TryCreate(link.PageURL, UriKind.Absolute, out Uri uriLink))
      {
        string strDirectory = uriLink.AbsolutePath;
        strDirectory = strDirectory.Substring(0, strDirectory.LastIndexOf('/') + 1);
        return new[] { uriLink.Host + strDirectory.TrimEnd('/') };
      }

      if (link.HasFolders)
        return link.Folders.Distinct(StringComparer.OrdinalIgnoreCase);

      return new[] { string.Empty };
    }
  }
}
