/*
 * Drives a set of external targets through one export pass: every target gets its start call, then
 * each link is handed to all targets in turn, then every target gets its finish call.
 */
using System.Collections.Generic;
using Linker.Engine.Exchange.Export.TargetEx;
using Linker.Engine.Exchange.Model;

namespace Linker.Engine.Exchange.Export.Helper
{
    public static class ExchangeHelper
    {
        public static void LinkExchangeToTarget(IEnumerable<LinkEx> enumLinkEx, params ExternalTarget[] aTargets)
        {
            // Distribute the links to the targets
            foreach (ExternalTarget target in aTargets)
                target.OnStartExport();
            foreach (LinkEx lnkExport in enumLinkEx)
                foreach (ExternalTarget target in aTargets)
                    target.OnExportLink(lnkExport);
            foreach (ExternalTarget target in aTargets)
                target.OnFinishedExport();
        }
    }
}
