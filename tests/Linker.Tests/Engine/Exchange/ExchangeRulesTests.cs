/*
 * Checks ExchangeProcessor's path rules used by the import and export dialogs. An export name
 * takes the chosen format's extension. An import path is classed by the kind of source asked for,
 * checked against what is on disk.
 */
using System.IO;
using Linker.Engine.Exchange;
using Xunit;

namespace Linker.Tests.Engine.Exchange
{
    /// <summary>
    /// The rules the import and export dialogs check their paths with.
    /// </summary>
    public class ExchangeRulesTests
    {
        [Fact]
        public void ExportNamesTakeTheFormatsExtensionAndImportPathsTheirKind()
        {
            // The File and Directory checks need a real folder and file; finally removes them even
            // when an assert fails.
            string strFolder = Directory.CreateTempSubdirectory("linker-rules-").FullName;
            try
            {
                string strFile = Path.Combine(strFolder, "links.txt");
                File.WriteAllText(strFile, "x");

                // The extension is replaced, not appended: links.txt becomes .lnkxch, .html or
                // .htm depending on the format.
                Assert.Equal(Path.Combine(strFolder, "links.lnkxch"), ExchangeProcessor.CleanExportName(ExportFormat.Linker, strFile));
                Assert.Equal(Path.Combine(strFolder, "links.html"), ExchangeProcessor.CleanExportName(ExportFormat.HTMLNetScape, strFile));
                Assert.Equal(Path.Combine(strFolder, "links.htm"), ExchangeProcessor.CleanExportName(ExportFormat.Content, strFile));
                // A blank name gives an empty string, not a bare extension; a name without a
                // folder keeps no folder.
                Assert.Equal(string.Empty, ExchangeProcessor.CleanExportName(ExportFormat.XML, " "));
                Assert.Equal("links.xml", ExchangeProcessor.CleanExportName(ExportFormat.XML, "links.txt"));
                Assert.True(ExchangeProcessor.ExportPathIsValid(ExportFormat.XML, Path.Combine(strFolder, "out.xml")));
                Assert.False(ExchangeProcessor.ExportPathIsValid(ExportFormat.Linker, string.Empty));

                Assert.Equal(PathType.File, ExchangeProcessor.GetImportPathType(ImportSource.File, strFile));
                // An existing folder asked for as a File is Unknown, so the kind asked for must
                // match what is on disk.
                Assert.Equal(PathType.Unknown, ExchangeProcessor.GetImportPathType(ImportSource.File, strFolder));
                Assert.Equal(PathType.Directory, ExchangeProcessor.GetImportPathType(ImportSource.Directory, strFolder));
                Assert.Equal(PathType.WEBPage, ExchangeProcessor.GetImportPathType(ImportSource.WebPage, "https://example.com/page"));
                Assert.Equal(PathType.Unknown, ExchangeProcessor.GetImportPathType(ImportSource.WebPage, "not a page"));
            }
            finally
            {
                Directory.Delete(strFolder, true);
            }
        }
    }
}
