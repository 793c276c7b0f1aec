/*
 * Extension methods that decide whether a LinkerDocument may be viewed, updated or saved, mostly
 * from its ApplicationMode. Each check is a chain of early returns: Professional and Standard
 * modes allow update and save, a document with LargeStart set is refused, and saving is also
 * limited by how many links it holds.
 */
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace Linker.Engine.Document
{
  public static class DocumentCapabilities 
  {
    /// <summary>
    /// Any non-null document may be viewed; mode and size play no part.
    /// </summary>
    public static bool CanView(this LinkerDocument linkerDocument)
    {
      if (linkerDocument == null)
      {
        return false;
      }

      return true;
    }

    // ------------------------------------------------
    public static bool CanUpdate(this LinkerDocument linkerDocument)
    {
      if (linkerDocument == null)
      {
        return false;
      }

      if (linkerDocument.ApplicationMode == ApplicationMode.Professional)
      {
        return true;
      }

      if (linkerDocument.ApplicationMode == ApplicationMode.Standard)
      {
        return true;
      }

      // Reached only for modes other than Professional and Standard, so LargeStart restricts only
      // those.
      if (linkerDocument.LargeStart == true)
      {
        return false;
      }

      return true;
    }

    // ------------------------------------------------
    public static bool CanUpdateOpen(this LinkerDocument linkerDocument)
    {
      if (linkerDocument == null)
      {
        return true;
      }

      if (linkerDocument.ApplicationMode == ApplicationMode.Professional)
      {
        return true;
      }

      if (linkerDocument.ApplicationMode == ApplicationMode.Standard)
      {
        return true;
      }

      if (linkerDocument.LargeStart == true)
      {
        return false;
      }

      return true;
    }

    // ------------------------------------------------
    public static bool CanSave(this LinkerDocument linkerDocument)
    {
      if (linkerDocument == null)
      {
        return false;
      }

      // The Professional product can do anything
      if (linkerDocument.ApplicationMode == ApplicationMode.Professional)
      {
        return true;
      }

      // The standard product can do almost anything
      if (linkerDocument.ApplicationMode == ApplicationMode.Standard)
      {
        return true;
      }

      // As in CanUpdate, only modes other than Professional and Standard get this far, so they
      // alone face the LargeStart and link-count limits.
      if (linkerDocument.LargeStart == true)
      {
        return false;
      }

      // Normal Edition users can only have so many links
      if (linkerDocument.LinkCount.GetValueOrDefault(int.MaxValue) > 500)
      {
        // Reached when LinkCount is above 500 or null, because GetValueOrDefault turns null into
        // int.MaxValue; e.g. 500 links can be saved, while 501 or an unknown count cannot.
        return false;
      }

      return true;
    }
  }
}
