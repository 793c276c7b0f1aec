/*
 * Opens or creates a SQLite-backed LinkerDocument for a file path and keeps one document in a
 * static landing-zone slot. CheckDocument calls OpenDocument when the file exists and
 * CreateDocument otherwise. Both open a connection, ensure the tables through
 * DatabaseOperations.CheckCreateTables, wrap the connection in WebLynxStorage and build the
 * document with a null first argument. The landing zone is a single static field shared by every
 * caller.
 */
using System;
using System.IO;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.FactorySQLite;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Text.Serialisation.Extensions;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Storage;

namespace Linker.Engine.Document
{
  /// <summary>
  /// Provide an access point to perform document creation/opening.
  /// </summary>
  public static class DocumentMacrosLZ
  {
    /// <summary>
    /// Backing store for LandingZone; because it is static, it holds one document for the whole
    /// process.
    /// </summary>
    private static LinkerDocument _linkerDocumentLZ;

    /// <summary>
    /// The program landing zone LinkerDocument.  This is the transfer point from single threaded operation
    /// to background operation.
    /// </summary>
    public static LinkerDocument LandingZone
    {
      get { return _linkerDocumentLZ; }
      set { _linkerDocumentLZ = value; }
    }

    // ------------------------------------------------
    public static LinkerDocument CheckDocument(string strFileName)
    {
      LinkerDocument linkerDocument = null;

      int attempts = 0;

      // Up to five tries; the loop ends on the first non-null document, and null is returned when
      // all five attempts fail.
      while (linkerDocument == null && attempts < 5)
      {
        try
        {
          //
          // Create a new LinkerDoc based upon the specified parameter
          //
          if (System.IO.File.Exists(strFileName) == true)
          {
            linkerDocument = OpenDocument(strFileName);
          }
          else
          {
            linkerDocument = CreateDocument(strFileName);
          }
        }
        catch (Exception)
        {
          try
          {
            // A file whose open throws is deleted, so the next pass finds no file and takes the
            // CreateDocument branch; e.g. attempt 1 throws while opening, the file is removed, and
            // attempt 2 creates a new database at the same path.
            System.IO.File.Delete(strFileName);
          }
          catch
          {
            // suppressed
          }

          attempts++;
        }
      }

      return linkerDocument;
    }

    // ------------------------------------------------
    public static LinkerDocument OpenDocument(string strFileName)
    {
      LinkerDocument linkerDocument = null;

      IScopeConnection connection    = null;
      WebLynxStorage   linkerStorage = null;

      try
      {
        connection = SQLiteScopeConnection.OpenDataBase(strFileName);

        // Check the integrity of the database
        connection.CheckIntegrity();

        // tables must exist
        DatabaseOperations.CheckCreateTables(connection);

        linkerStorage = new WebLynxStorage(connection);

        // Create the object now
        linkerDocument = new LinkerDocument(null, linkerStorage);
      }
      catch (Exception)
      {
        // Storage is disposed before the connection it wraps, and the exception is then rethrown
        // so that CheckDocument's retry loop sees the failure.
        if (linkerStorage != null)
        {
          linkerStorage.Dispose();
          linkerStorage = null;
        }

        if (connection != null)
        {
          connection.Dispose();
          connection = null;
        }

        throw;
      }

      return linkerDocument;
    }

    // ------------------------------------------------
    public static LinkerDocument CreateDocument(string strFileName)
    {
      var connection = SQLiteScopeConnection.CreateDataBase(strFileName);

      DatabaseOperations.CheckCreateTables(connection);

      var linkerStorage = new WebLynxStorage(connection);

      // Create the LinkerDoc object
      return new LinkerDocument(null, linkerStorage);
    }
  }
}
