using Linker.Engine.AutoFile;
using Linker.Engine.Document;
using WelmeLio.Core.IO.WPFGUI.Areas.ManageFiles.Model;
using System.Collections.Generic;
using Linker.Engine.AutoFilerStore.Interface;

namespace Linker.Engine.Helper
{
    /// <summary>
    /// Helper for AutoFiler interaction
    /// </summary>
    public static class AutoFilerHelper
    {
        /// <summary>
        /// Create an <see cref="FilerExecutor"/> for executing AutoFilers to insert links into a document
        /// </summary>
        /// <param name="linkerDocument">Document to insert links into</param>
        /// <param name="rootPath">Root File folder where AutoFilers are located</param>
        /// <returns>Auto filer executor to use to insert new link</returns>
        public static FilerExecutor CreateAutoFilerExecutor(LinkerDocument linkerDocument, string rootPath)
        {
            IAutoFileStore storeAutoFilerFile = null;
            IAutoFileStore storeAutoFilerLink = null;
            List<AutoFiler> listAutoFilers = new List<AutoFiler>();

            // Get connections for the document
            storeAutoFilerFile = new AutoFileStoreFileSystem(rootPath);
            storeAutoFilerLink = new AutoFileStoreStorage(linkerDocument.LinkerStorage);

            // Filers stored in the document are added first, so they come before file-system
            // filers in the executor's list.
            foreach (var autoFilerEntryDocument in storeAutoFilerLink.FetchAutoFilerEntrys())
            {
                var autoFiler = storeAutoFilerLink.LoadAutoFiler(autoFilerEntryDocument.ID);
                // Filers that fail to load (null) or hold no rules are left out. The file-system
                // loop below applies the same rule.
                if (autoFiler != null && autoFiler.Rules.Count > 0) { listAutoFilers.Add(autoFiler); }
            }

            foreach (var autoFilerEntryFile in storeAutoFilerFile.FetchAutoFilerEntrys())
            {
                var autoFiler = storeAutoFilerFile.LoadAutoFiler(autoFilerEntryFile.ID);
                if (autoFiler != null && autoFiler.Rules.Count > 0) { listAutoFilers.Add(autoFiler); }
            }

            // An empty list is passed when neither store yields a usable filer.
            return new FilerExecutor(listAutoFilers);
        }
    }
}
