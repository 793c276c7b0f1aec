/*
 * Starts import extraction on the process-wide Background.Messenger processor instead of a
 * per-document one, so callers need no document or exchange instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Architecture.Interface;
using Linker.Storage.Contract.Structure;
using Linker.Storage.Contract.Interface.Storage;
using Microsoft.Win32;
using Linker.Engine.Actions.Read;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.Exchange;

namespace Linker.Engine.AsyncOperation.GUIOperation
{
    public static class AsyncExchangeShared
    {
        /// <summary>
        /// Empty or null source text is normalised to null, so the action sees either null or
        /// non-empty text; paths and import source pass through unchecked.
        /// </summary>
        public static ITracker<ImportExtractResult> StartImportExtract(string[] sourcePaths, string strSourceText, ImportSource importSource, Action<ITracker<ImportExtractResult>> actComplete)
        {
            ImportExtractParams Params_new = new ImportExtractParams() 
            { 
                ImportSource = importSource, 
                SourcePaths = sourcePaths,
                SourceText = !string.IsNullOrEmpty(strSourceText) ? strSourceText : null
            };
            return WelmeLio.Core.Architecture.Background.Messenger.Start<ImportExtractAction, ImportExtractParams, ImportExtractResult>(Params_new, actComplete);
        }
    }
}
