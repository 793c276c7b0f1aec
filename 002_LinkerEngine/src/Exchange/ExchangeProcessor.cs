using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.WEB.Common;
using System.IO;
using Linker.Engine.Exchange.Export.Source;
using Linker.Engine.Exchange.Import.Target;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Storage;

namespace Linker.Engine.Exchange
{
    #region enum ExportFormat
    /// <summary>
    /// This enumerates the possible export formats
    /// </summary>
    public enum ExportFormat
    {
        /// <summary>
        /// ExportPathIsValid relies on XML and Linker being the first and last values; new formats
        /// must go between them.
        /// </summary>
        XML,
        Content,
        HTML,
        HTMLNetScape,
        Linker,
        /// <summary>
        /// Comma separated text, for the clipboard only
        /// </summary>
        CSV
    }
    #endregion

    #region class ExchangeProcessor
    /// <summary>
    /// This class provides static importing methods that manage the exchange processes
    /// </summary>
    public class ExchangeProcessor
    {
        #region public static method ExportPathIsValid
        /// <summary>
        /// This determines if the export path is valid
        /// </summary>
        /// <param name="exportFormat"></param>
        /// <param name="strPath"></param>
        /// <returns>true if valid, false if not</returns>
        public static bool ExportPathIsValid(ExportFormat exportFormat, string strPath)
        {
            // Validation
            if (string.IsNullOrEmpty(strPath))
            {
                return false;
            }

            // Destination
            return (exportFormat >= ExportFormat.XML) && (exportFormat <= ExportFormat.Linker) && FilePathCheck.IsValidSaveLocation(strPath);
        }
        #endregion

        #region public static method GetImportPathType
        /// <summary>
        /// This gets the path type of a path (not validation just syntax).
        /// </summary>
        /// <param name="importSource"></param>
        /// <param name="strPath"></param>
        /// <returns>the path type</returns>
        public static PathType GetImportPathType(ImportSource importSource, string strPath)
        {
            // Initialise
            PathType result = PathType.Unknown;

            // Check
            if (string.IsNullOrEmpty(strPath))
            {
                // An empty path is Unknown for every source.
                return result;
            }

            // Set
            switch(importSource)
            {
                case ImportSource.WebPage:
                    if (URLHelper.IsValidURL(strPath))
                    {
                        result = PathType.WEBPage;
                    }
                    break;
                case ImportSource.File:
                    // File.Exists is false for folders, so the attribute check below is a second
                    // guard.
                    if (File.Exists(strPath))
                    {
                        FileAttributes fileAttributes = File.GetAttributes(strPath);
                        if (!fileAttributes.HasFlag(FileAttributes.Directory))
                        {
                            result = PathType.File;
                        }
                    }
                    break;
                case ImportSource.Directory:
                    if (Directory.Exists(strPath))
                    {
                        FileAttributes fileAttributes = File.GetAttributes(strPath);
                        if (fileAttributes.HasFlag(FileAttributes.Directory))
                        {
                            result = PathType.Directory;
                        }
                    }
                    break;
                case ImportSource.Favorites:
                    // Favorites gives Directory for any non-empty path with no check of the disk.
                    result = PathType.Directory;
                    break;
            }

            return result;
        }
        #endregion

        #region public static method CleanExportName
        /// <summary>
        /// This modifies the extension
        /// </summary>
        /// <param name="dataFormat"></param>
        /// <param name="strDestLocation"></param>
        /// <returns>The cleaned name</returns>
        public static string CleanExportName(ExportFormat dataFormat, string strDestLocation)
        {
            // A blank name gives empty rather than a bare extension.
            if (string.IsNullOrWhiteSpace(strDestLocation))
            {
                return string.Empty;
            }

            // Detect file extension
            string strExtension = string.Empty;
            switch (dataFormat)
            {
                // Both HTML and content exports use ".htm"; only the NetScape form uses ".html".
                case ExportFormat.HTML: case ExportFormat.Content:
                    strExtension = ".htm";
                    break;
                case ExportFormat.HTMLNetScape:
                    strExtension = ".html";
                    break;
                case ExportFormat.XML:
                    strExtension = ".xml";
                    break;
                case ExportFormat.Linker:
                    strExtension = ".lnkxch";
                    break;
            }

            // Replace
            if (!string.IsNullOrEmpty(strExtension))
            {
                try
                {
                    // Any extension already given is replaced, so "C:\x\list.txt" with XML gives
                    // "C:\x\list.xml".
                    strDestLocation = Path.Combine(Path.GetDirectoryName(strDestLocation) ?? string.Empty, Path.GetFileNameWithoutExtension(strDestLocation) + strExtension);
                }
                catch
                {
                    // A path that Path cannot parse gives an empty name.
                    strDestLocation = string.Empty;
                }
            }

            return strDestLocation;
        }
        #endregion

        #region internal static method ResolveDataTarget
        /// <summary>
        /// This resolves the import target for a location path
        /// </summary>
        /// <param name="linkerStorage"></param>
        /// <param name="strPath"></param>
        /// <returns>the data target or null if location cannot be a target</returns>
        internal static DataTarget ResolveDataTarget(IWebLynxStorage linkerStorage, string strPath)
        {
            // Resolves for import, passing true; the source resolver below passes false.
            Location location = new Location(linkerStorage, strPath, true);
            switch (location.Content)
            {
                case ViewType.Folder:
                    return new DataTargetFolder(linkerStorage, location.FolderNavigator);
                case ViewType.Tags:
                    return new DataTargetTags(linkerStorage, location.Tags);
                case ViewType.Open:
                    return new DataTarget(linkerStorage);
                case ViewType.Construct:
                    return new DataTargetConstruct(linkerStorage);
                default:
                    return null;
            }
        }
        #endregion

        #region internal static method ResolveDataSource
        /// <summary>
        /// This resolves the export source for a location path
        /// </summary>
        /// <param name="linkerStorage"></param>
        /// <param name="strPath"></param>
        /// <returns>the data source or null if location cannot be a source</returns>
        internal static InternalSource ResolveDataSource(IWebLynxStorage linkerStorage, string strPath)
        {
            Location location = new Location(linkerStorage, strPath, false);
            switch (location.Content)
            {
                case ViewType.Folder:
                    return new InternalSourceFolder(linkerStorage, location.Folders);
                case ViewType.Tags:
                    return new InternalSourceTags(linkerStorage, location.Tags);
                case ViewType.Open:
                    // Open views are assumed to carry a value; a null Open throws here.
                    return new InternalSourceView(linkerStorage, location.Open.Value);
                case ViewType.Construct:
                    return new InternalSourceConstruct(linkerStorage);
                default:
                    return null;
            }
        }
        #endregion
    }
    #endregion
}
