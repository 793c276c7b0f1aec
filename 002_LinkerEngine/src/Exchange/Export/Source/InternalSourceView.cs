/*
 * Export source for the links of an open view chosen by an OpenType value. Export and DeleteSource
 * both build their fetch view from the same _openType. A delete that follows an export therefore
 * works on the URLs the export read, as long as storage has not changed in between.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Extensions;
using Linker.Engine.Exchange.Export.Target;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model.Parameter;

namespace Linker.Engine.Exchange.Export.Source
{
  public class InternalSourceView : InternalSource
  {
    /// <summary>
    /// Selects the view both for fetching and, in DeleteSource, for the matching update view.
    /// </summary>
    private readonly OpenType _openType;

    // ------------------------------------------------
    public InternalSourceView(IWebLynxStorage docCurrent,
                              OpenType       openType) 
         : base(docCurrent)
    {
      _openType = openType;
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
      // The fetch and update views are built from the same OpenType, so each fetched URL is
      // deleted through the view it came from.
      var fetchLinkView  = LinkerStorage.CreateLinkViewFetchOpen(_openType, null);
      var updateLinkView = LinkerStorage.CreateLinkViewUpdateOpen(_openType);
      
      foreach (var linkURL in fetchLinkView.FetchAllURLs())
      {
        updateLinkView.DeleteLink(linkURL);
      }
    }

    // ------------------------------------------------
    private void _ExportLinks(IMonitor monitor, InternalTarget[] aExternalTargets)
    {
      // Now go through each site
      int count = 0;

      foreach (var linkURL in LinkerStorage.CreateLinkViewFetchOpen(_openType, null).FetchAllURLs())
      {
        // Ensure that we are still required to run
        if (monitor.Running == false)
        {
          // A stop request ends the loop at once; targets are still finished in Export's finally.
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
