/*
 * Export source that covers every link the construct link view returns. Export brackets the work
 * between OnStartExport and OnFinishedExport on the targets, opening each link once and handing
 * the same record to each target. DeleteSource removes the URL set from the same fetch call
 * through the matching update view.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Extensions;
using Linker.Engine.Exchange.Export.Target;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Model.Parameter;

namespace Linker.Engine.Exchange.Export.Source
{
  public class InternalSourceConstruct : InternalSource
  {
    // ------------------------------------------------
    public InternalSourceConstruct(IWebLynxStorage docCurrent)
         : base(docCurrent)
    {
    }

    // ------------------------------------------------
    public override void Export(IMonitor monitor, InternalTarget[] aExternalTargets)
    {
      // OnFinishedExport sits in the finally, so targets are finished even when the monitor stops
      // the loop early or a target throws.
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
      // This is the same fetch call, with a null argument, that the export uses, so the delete
      // works on the same URL set.
      ILinkViewFetch  linkFetch  = LinkerStorage.CreateLinkViewFetchConstruct(null);
      ILinkViewUpdate linkUpdate = LinkerStorage.CreateLinkViewUpdateConstruct();

      foreach (var linkURL in linkFetch.FetchAllURLs())
      {
        linkUpdate.DeleteLink(linkURL);
      }
    }

    // ------------------------------------------------
    private void _ExportLinks(IMonitor monitor, InternalTarget[] aExternalTargets)
    {
      // Now go through each site
      int count = 0;

      foreach (var linkURL in LinkerStorage.CreateLinkViewFetchConstruct(null).FetchAllURLs())
      {
        // Ensure that we are still required to run
        if (monitor.Running == false)
        {
          // Stopping leaves the remaining URLs unexported; Export's finally still finishes the
          // targets.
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
