/*
 * Export source for links selected by a set of tags through CreateLinkViewFetchTags. Export opens
 * each matching link and passes the record to every target between the start and finish
 * notifications. DeleteSource removes the tags themselves rather than the links.
 */
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Extensions;
using Linker.Engine.Exchange.Export.Target;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Parameter;

namespace Linker.Engine.Exchange.Export.Source
{
  public class InternalSourceTags : InternalSource
  {
    #region private fields ...

    /// <summary>
    /// The same tag set selects the links to export and supplies the items DeleteSource removes.
    /// </summary>
    private readonly IEnumerable<Tag> _enumTags;

    #endregion

    // ------------------------------------------------
    public InternalSourceTags(IWebLynxStorage docCurrent,
                              IEnumerable<Tag> enumLinkView) 
         : base(docCurrent)
    {
      _enumTags = enumLinkView;
    }

    // ------------------------------------------------
    public override void Export(IMonitor monitor, InternalTarget[] aExternalTargets)
    {
      try
      {
        // Start export
        aExternalTargets.ForEach(t => t.OnStartExport());

        // Export the links to the source(s)
        _ExportLinks(monitor, aExternalTargets);
      }
      finally
      {
        // Finished export
        aExternalTargets.ForEach(t => t.OnFinishedExport());
      }
    }

    // ------------------------------------------------
    public override void DeleteSource()
    {
      // Tags are deleted one by one first; UpdateLinksModified then receives the same tag list,
      // and CleanOrphanedTags runs last, after all the deletions.
      foreach (var tag in _enumTags)
      {
        LinkerStorage.TagStorage.DeleteItem(tag);
      }

      LinkerStorage.LinkEditStorage.UpdateLinksModified(_enumTags);
      LinkerStorage.CleanOrphanedTags();
    }

    // ------------------------------------------------
    private void _ExportLinks(IMonitor monitor, InternalTarget[] aExternalTargets)
    {
      // Now go through each site
      int count = 0;

      foreach (var linkURL in LinkerStorage.CreateLinkViewFetchTags(_enumTags, null).FetchAllURLs())
      {
        // Ensure that we are still required to run
        if (monitor.Running == false)
        {
          // Returning here still lets Export's finally call OnFinishedExport on the targets.
          return;
        }

        // Open the link
        var linkRecord = EditLinkStorage.OpenLink(linkURL);

        // Now pass it to all of the targets
        aExternalTargets.ForEach(t => t.OnExportLink(linkRecord));

        // Increment count
        count++;
      }
    }
  }
}
