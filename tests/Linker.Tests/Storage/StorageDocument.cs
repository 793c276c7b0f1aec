using System;
using System.IO;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Storage;
using WelmeLio.Core.Data.FactorySQLite;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace Linker.Tests.Storage
{
    /// <summary>
    /// A document file in a temporary folder, opened the way the engine's DocumentMacros opens one
    /// </summary>
    internal sealed class StorageDocument : IDisposable
    {
        private readonly string _strFolder;

        public StorageDocument()
        {
            _strFolder = Path.Combine(Path.GetTempPath(), "linker-storage-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_strFolder);
            FileName = Path.Combine(_strFolder, "test.linker");
        }

        public string FileName { get; }

        public IScopeConnection Connection { get; private set; }

        public WebLynxStorage Storage { get; private set; }

        /// <summary>
        /// As DocumentMacros.CreateDocument: CreateDataBase, CheckCreateTables, new WebLynxStorage
        /// </summary>
        public WebLynxStorage Create()
        {
            SQLiteScopeConnection db = SQLiteScopeConnection.CreateDataBase(FileName);
            DatabaseOperations.CheckCreateTables(db);
            Connection = db;
            return Storage = new WebLynxStorage(db);
        }

        /// <summary>
        /// As DocumentMacros.OpenDocument: OpenDataBase, CheckIntegrity, CheckCreateTables, new WebLynxStorage
        /// </summary>
        public WebLynxStorage Open()
        {
            IScopeConnection db = SQLiteScopeConnection.OpenDataBase(FileName);
            db.CheckIntegrity();
            DatabaseOperations.CheckCreateTables(db);
            Connection = db;
            return Storage = new WebLynxStorage(db);
        }

        /// <summary>
        /// As LinkerDocument closing: clean, dispose the storage and the connection
        /// </summary>
        public void Close()
        {
            Storage?.CleanOrphanedData(false);
            Storage?.Dispose();
            Connection?.Dispose();
            Storage = null;
            Connection = null;
        }

        public void Dispose()
        {
            Storage?.Dispose();
            Connection?.Dispose();
            try
            {
                Directory.Delete(_strFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
