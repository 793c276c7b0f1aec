/*
 * Writes the export stream as indented XML: a root LinkerDataExchange element holding nested
 * Folder and Link elements. The export source drives the overrides in order: start, then
 * enter-folder, export-link and exit-folder calls, then finish. All of these share one
 * XmlTextWriter, created at start and released at finish. Optional link details become child
 * elements only when they hold a value.
 */
using System.Globalization;
using System.Xml;
using Linker.Engine.Exchange.Export.Storage;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Model;

namespace Linker.Engine.Exchange.Export.TargetEx
{
  public class ExternalTargetXML : ExternalTarget
  {
    #region fields ...

    /// <summary>
    /// Null until OnStartExport runs and again after OnFinishedExport; the other write overrides
    /// use it without a null check, so start must run first.
    /// </summary>
    private XmlTextWriter _xmlWrite = null;

    private readonly bool _bIncludeFullPaths;

    #endregion

    /// <summary>
    /// Constructor for exporting a file in xml.
    /// </summary>
    /// <param name="storageText">Target file specifications.</param>
    /// <param name="extraSource">If non-null the source for the full path.</param>
    /// <param name="bIncludeFullPaths">Indicator to include the full path as an attribute.</param>
    public ExternalTargetXML(LinkStorageText     storageText, 
                             IExtractSource      extraSource, 
                             bool                bIncludeFullPaths) 
           : base(storageText, extraSource)
    {
      _bIncludeFullPaths = bIncludeFullPaths;
    }

    #region Overrides ...
    // -------------------------------------------
    protected internal override void OnStartExport()
    {
      // The writer's element stack must stay balanced: each Folder start needs an OnExitFolder,
      // and the root opened below is closed in OnFinishedExport.
      _xmlWrite = new XmlTextWriter(Storage.Output);
      _xmlWrite.Formatting = Formatting.Indented;
      _xmlWrite.WriteComment("WebLynx Exchange file - download WebLynx to open this file properly: "
                           + "https://www.vendor.example/Products/WebLynx");
      _xmlWrite.WriteStartElement("LinkerDataExchange");

      // Call base
      base.OnStartExport();
    }

    // -------------------------------------------
    protected internal override void OnEnterFolder(string folderExport)
    {
      _xmlWrite.WriteStartElement("Folder");
      _xmlWrite.WriteAttributeString("Name", folderExport);

      base.OnEnterFolder(folderExport);
    }

    // -------------------------------------------
    protected internal override void OnExportLink(LinkEx lnkExport)
    {
      _xmlWrite.WriteStartElement("Link");
      // Both attributes must come before the child elements written next, because XmlWriter
      // rejects attributes once the element has content.
      _xmlWrite.WriteAttributeString("Name", lnkExport.Name);
      _xmlWrite.WriteAttributeString("URL",  lnkExport.PageURL);

      WriteTags(lnkExport);

      WriteFolders(lnkExport);

      WriteEntry(MetaID.SiteDescription, lnkExport.MetaData.GetValue(MetaID.SiteDescription, string.Empty));
      // A missing rating defaults to -1, which WriteNumber treats as absent, so no element is
      // written for it.
      WriteNumber(MetaID.SiteRating,     lnkExport.MetaData.GetValue(MetaID.SiteRating, -1));

      WriteEntry(MetaID.PageDescription, lnkExport.MetaData.GetValue(MetaID.PageDescription, string.Empty));
      WriteNumber(MetaID.PageRating,     lnkExport.MetaData.GetValue(MetaID.PageRating, -1));

      WriteDateTime(MetaID.PageExpires,   lnkExport.MetaData.GetValue(MetaID.PageExpires,   (System.DateTime?)null));
      WriteDateTime(MetaID.PageLastClick, lnkExport.MetaData.GetValue(MetaID.PageLastClick, (System.DateTime?)null));

      WriteEntry(MetaID.PageNote, lnkExport.MetaData.GetValue(MetaID.PageNote, string.Empty));

      // A full end tag even with no details: the import skips self-closing elements.
      _xmlWrite.WriteFullEndElement();

      // Call base
      base.OnExportLink(lnkExport);
    }

    // -------------------------------------------
    protected internal override void OnExitFolder()
    {
      // Closes the innermost open element, which is the Folder started in OnEnterFolder when enter
      // and exit calls are paired.
      _xmlWrite.WriteEndElement();
    }

    // -------------------------------------------
    protected internal override void OnFinishedExport()
    {
      // The null check covers a finish with no writer; otherwise the root element is closed before
      // the writer, and resetting the field stops a second call from closing it again.
      if (_xmlWrite != null)
      {
        _xmlWrite.WriteEndElement();
        _xmlWrite.Close();
        _xmlWrite = null;
      }

      Storage.Close();
    }
    #endregion

    #region Helpers ...
    // ---------------------------------------------
    private void WriteTags(LinkEx lnkExport)
    {
      if (lnkExport.Tags.Count > 0)
      {
        _xmlWrite.WriteStartElement("Tags");
        _xmlWrite.WriteString(lnkExport.Tags.Compile(","));
        _xmlWrite.WriteEndElement();
      }
    }

    // ---------------------------------------------
    private void WriteFolders(LinkEx lnkExport)
    {
      if (_bIncludeFullPaths == false)
      {
        return;
      }

      // This replaces the contents of the shared LinkEx's own Folders list with the paths
      // ExtraSource returns for its LinkUrl.
      lnkExport.Folders.Clear();
      lnkExport.Folders.Add(ExtraSource.GetFolders(lnkExport.LinkUrl));

      if (lnkExport.Folders.Count > 0)
      {
        _xmlWrite.WriteStartElement("Folders");
        _xmlWrite.WriteString(lnkExport.Folders.Compile(","));
        _xmlWrite.WriteEndElement();
      }
    }

    // ---------------------------------------------
    private void WriteEntry(MetaID metaID, string strValue)
    {
      if (string.IsNullOrEmpty(strValue) == false)
      {
        _xmlWrite.WriteStartElement(metaID.ToString());
        _xmlWrite.WriteString(strValue);
        _xmlWrite.WriteEndElement();
      }
    }

    // ---------------------------------------------
    private void WriteNumber(MetaID metaID, int intValue)
    {
      if (intValue != -1)
      {
        _xmlWrite.WriteStartElement(metaID.ToString());
        // InvariantCulture keeps the number text the same under every machine culture; a value of
        // -1 never reaches this line.
        _xmlWrite.WriteString(intValue.ToString(CultureInfo.InvariantCulture));
        _xmlWrite.WriteEndElement();
      }
    }

    // ---------------------------------------------
    private void WriteDateTime(MetaID metaID, System.DateTime? dtValue)
    {
      if (dtValue.HasValue == true)
      {
        _xmlWrite.WriteStartElement(metaID.ToString());
        // The value is converted to UTC and written in the "R" RFC 1123 pattern, which ends in
        // GMT; ToUniversalTime treats an Unspecified-kind value as local time.
        _xmlWrite.WriteString(dtValue.Value.ToUniversalTime().ToString("R"));
        _xmlWrite.WriteEndElement();
      }
    }
    #endregion
  }
}
