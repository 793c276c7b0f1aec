/*
 * Export source for a URL sequence supplied by the caller. The same enumerable drives both Export
 * and DeleteSource, so it is enumerated once per call. Deletion goes through the update view given
 * at construction rather than one built from storage. Export notifies the targets at start, sends
 * each link through OnExportLink, and finishes them in a finally.
 */
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.Serialisation.Extensions;
using Linker.Engine.Exchange.Export.Target;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;

namespace Linker.Engine.Exchange.Export.Source
{
  public class InternalSourceList : InternalSource
  {
    #region private fields ...

    /// <summary>
    /// Optional; when it is null, DeleteSource does nothing and the links stay in storage.
    /// </summary>
    private readonly ILinkViewUpdate _linkViewUpdate;
    /// <summary>
    /// Stored as given and not copied, so a lazy sequence is evaluated again each time it is
    /// enumerated.
    /// </summary>
    private readonly IEnumerable<LinkURL> _enumLinkView;

    #endregion

    // ------------------------------------------------
    public InternalSourceList(IWebLynxStorage docCurrent, 
                              ILinkViewUpdate linkViewUpdate,
                              IEnumerable<LinkURL> enumLinkView) 
         : base(docCurrent)
    {
      _linkViewUpdate = linkViewUpdate;
      _enumLinkView = enumLinkView;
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
      if (_linkViewUpdate == null)
      {
        return;
      }

      foreach (var linkURL in _enumLinkView)
      {
        _linkViewUpdate.DeleteLink(linkURL);
      }
    }

    // ------------------------------------------------
    private void _ExportLinks(IMonitor monitor, InternalTarget[] aExternalTargets)
    {
      // Now go through each site
      int count = 0;

      foreach (var linkURL in _enumLinkView)
      {
        // Ensure that we are still required to run
        if (monitor.Running == false)
        {
          // Returning here ends the export early; links not yet reached are not sent, while
          // OnFinishedExport still runs in Export's finally.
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
