/*
 * Extracts links from Outlook mail by feeding each message body to the text parser inherited from
 * SourceText. OnStartImport starts Outlook and its MAPI namespace. OnProcess opens the configured
 * folder and walks its mails and, when recursion is on, its subfolders. OnFinishedImport releases
 * both objects and closes the parser. While a mail is parsed, Name gives its subject and
 * OffsetPath gives the folder path tracked from the starting folder down.
 */
using System;
using System.IO;
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Helper;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Windows.COMWrapper.Outlook;

namespace Linker.Engine.Exchange.Import.Source
{
    public class SourceOutlook 
        : SourceText
    {
        private readonly string _strFolderPath;
        private readonly bool _bRecurse;

        private readonly Linker.Engine.Exchange.Common.PathTracker _pathTracker = new Linker.Engine.Exchange.Common.PathTracker();

        private Application _appOutlook;
        private NameSpace _nameSpaceMAPI;

        private string _emailName = string.Empty;

        public SourceOutlook(IParserText parserText, string strPathImport, bool bRecurse)
            : base(parserText)
        {
            _strFolderPath = strPathImport;
            _bRecurse = bRecurse;
        }
        public override string Name => _emailName;

        public override string OffsetPath => _pathTracker.CurrentPath;

        protected internal override void OnStartImport(IMonitor monitor)
        {
            _appOutlook = Instance.Create();
            _nameSpaceMAPI = _appOutlook.GetNamespace("MAPI");
        }

        protected internal override void OnProcess(IMonitor monitor)
        {
            // A path that resolves to no folder makes the import do nothing.
            MAPIFolder folder = _appOutlook.FolderFromPath(_strFolderPath);

            if (folder != null)
                ProcessFolder(monitor, folder);
        }

        protected internal override void OnFinishedImport(IMonitor monitor)
        {
            // The namespace is released before the application that produced it.
            if (_nameSpaceMAPI != null)
            {
                ((IDisposable)_nameSpaceMAPI).Dispose();
                _nameSpaceMAPI = null;
            }

            if (_appOutlook != null)
            {
                ((IDisposable)_appOutlook).Dispose();
                _appOutlook = null;
            }

            Parser.Close();
        }

        private void ProcessFolder(IMonitor monitor, MAPIFolder mapiFolder)
        {
            // Entering before the mails makes OffsetPath include this folder, starting folder name
            // included. The matching exit comes after the subfolders, so sibling folders do not
            // inherit this name.
            _pathTracker.EnterFolder(mapiFolder.Name);

            foreach (MailItem mailItem in mapiFolder.IterateMailItems())
            {
                _emailName = mailItem.Subject;
                // Blank or whitespace subjects are replaced, so Name is never empty for a parsed
                // mail.
                _emailName = string.IsNullOrWhiteSpace(_emailName) ? "[No Subject]" : _emailName;

                // HTML mails are parsed from their HTML body, and all other formats from the plain
                // body.
                var body = mailItem.BodyFormat == OlBodyFormat.olFormatHTML ? mailItem.HTMLBody : mailItem.Body;

                using (StringReader textReader = new StringReader(body))
                    Parser.ParseText(monitor, this, textReader);
            }

            if (_bRecurse)
            {
                foreach (MAPIFolder mapiSubFolder in mapiFolder.IterateSubFolders())
                    ProcessFolder(monitor, mapiSubFolder);
            }

            _pathTracker.ExitFolder();
        }
    }
}
