using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WelmeLio.Core.IO.SyncStore.Contract.Interface;
using WelmeLio.Core.IO.SyncStore.Contract.Model;
using WelmeLio.Core.IO.SyncStore.Errors;
using WelmeLio.Core.IO.SyncStore.Helper;
using WelmeLio.Core.IO.SyncStore.ModelFile;

namespace WelmeLio.Core.IO.SyncStore.Engine
{
    public class FileAcessor<TID, TEntity>
    {
        private IEntitySerializer<TID, TEntity> _entitySerializer;
        private const string ENTITY_MARKER = "SOE"; //Start of entity
        private const string FILE_END_MARKER = "EOF"; //End of File, patially relies on the closing of the stream as failsave

        /// <summary>
        /// This is UTF-8 without a byte order mark. It is used for the header name and, on readers,
        /// for the markers.
        /// </summary>
        private Encoding _encoding = new UTF8Encoding(false);

        public FileAcessor(IEntitySerializer<TID, TEntity> entitySerializer)
        {
            this._entitySerializer = entitySerializer;
        }

        public IEntitySerializer<TID, TEntity> Serializer => _entitySerializer;

        /// <summary>
        /// Initilize a new header instance
        /// </summary>
        /// <returns></returns>
        public FileHeader CreateHeader()
        {
            // The data file name starts out empty, and the counters start at zero except
            // RecordVersion.
            return new FileHeader()
            {
                FileVersion = 0,
                FileFlags = 0,
                RecordVersion = 1, //first version is 1, because the initial sync version is 0
                RecordCount = 0,
                DataFileName = String.Empty
            };
        }

        /// <summary>
        /// Read the header from the stream. After reading the header the stream is positioned at the start of the data.
        /// </summary>
        /// <param name="streamRead"></param>
        /// <returns></returns>
        public FileHeader ReadHeader(Stream streamRead)
        {
            FileHeader fileHeader;

            // The reader leaves the stream open, so the caller can go on reading the data from the
            // position just after the header.
            using (var readerFile = new BinaryReader(streamRead, _encoding, true))
            {
                fileHeader = new FileHeader()
                {
                    FileVersion = readerFile.ReadUInt32(),
                    FileFlags = readerFile.ReadUInt64(),
                    RecordVersion = readerFile.ReadUInt64(),
                    RecordCount = readerFile.ReadUInt64(),
                    DataFileName = readerFile.ReadString()
                };
            }

            return fileHeader;
        }

        /// <summary>
        /// Write the header to the stream. Dont write anything else to the stream after that, until other functions of this class take over!
        /// </summary>
        /// <param name="streamWrite"></param>
        /// <param name="fileHeader"></param>
        public void WriteHeader(Stream streamWrite, FileHeader fileHeader)
        {
            using (var writerFile = new BinaryWriter(streamWrite, _encoding, true))
            {
                // The field order and widths here (UInt32, then three UInt64, then a
                // length-prefixed string) must match ReadHeader exactly.
                writerFile.Write((UInt32)fileHeader.FileVersion);
                writerFile.Write((UInt64)fileHeader.FileFlags);
                writerFile.Write((UInt64)fileHeader.RecordVersion);
                writerFile.Write((UInt64)fileHeader.RecordCount);
                writerFile.Write(fileHeader.DataFileName);
            }
        }

        /// <summary>
        /// Allows to create a new file, initilizes all versions of all records.
        /// </summary>
        /// <param name="fileHeader"></param>
        /// <param name="streamWrite"></param>
        /// <param name="updates"></param>
        /// <returns></returns>
        public FileHeader Create(FileHeader fileHeader, Stream streamWrite, IEnumerable<EntityReference<TID, TEntity>> updates)
        {
            var buffer = new EntityBuffer();

            try
            {
                // The count is recomputed from the records written here, whatever value the header
                // came in with.
                fileHeader.RecordCount = 0;
                // The BinaryWriter here uses the default UTF-8 encoding, which writes the ASCII
                // markers as the same bytes the reader expects.
                BinaryWriter writerFile = new BinaryWriter(streamWrite);
                foreach (var entityRef in updates)
                {
                    buffer.ResetEmpty();

                    if (entityRef.Entity != null)
                        _entitySerializer.WriteEntity(buffer.Writer, entityRef.Entity);

                    // Versions are taken from the header counter and then incremented. Example:
                    // with RecordVersion 1 and three updates, the records get 1, 2 and 3, and the
                    // header leaves with RecordVersion 4 and RecordCount 3.
                    EntityHeader<TID> entityHeader = new EntityHeader<TID>()
                    {
                        ID = entityRef.ID,
                        Version = fileHeader.RecordVersion++,
                        LastUpdate = DateTimeOffset.Now,
                        CheckSum = buffer.CheckSum,
                        Size = buffer.Size
                    };

                    //mark start of entity
                    WriteMarker(writerFile, false);

                    //write record header
                    WriteEntityHeader(writerFile, entityHeader);


                    //write the buffer into the file
                    buffer.WriteChunk(streamWrite);

                    // The assigned version is written back into the caller's reference, so the
                    // caller learns which version each record got.
                    entityRef.ServerVersion = entityHeader.Version;

                    fileHeader.RecordCount++;
                }

                //mark end of file, dont need to close or anything here
                WriteMarker(writerFile, true);
            }
            finally
            {
                if (buffer != null)
                    buffer.Close();
            }

            return fileHeader;
        }

        public UInt64 WriteChanges(Stream streamWrite, IEnumerable<EntityReference<TID, TEntity>> updates)
        {
            var buffer = new EntityBuffer();
            UInt64 versionMax = 0;
            try
            {
                BinaryWriter writerFile = new BinaryWriter(streamWrite);
                foreach (var entityRef in updates)
                {
                    buffer.ResetEmpty();

                    if (entityRef.Entity != null)
                        _entitySerializer.WriteEntity(buffer.Writer, entityRef.Entity);

                    // LastUpdate is not set here, so the header stores the default DateTimeOffset
                    // for these records.
                    EntityHeader<TID> entityHeader = new EntityHeader<TID>()
                    {
                        ID = entityRef.ID,
                        Version = entityRef.ServerVersion, // the version is already "known", so make take the given rather than update the header again.
                        CheckSum = buffer.CheckSum,
                        Size = buffer.Size
                    };

                    //mark start of entity
                    WriteMarker(writerFile, false);

                    //write record header
                    WriteEntityHeader(writerFile, entityHeader);


                    //write the buffer into the file
                    buffer.WriteChunk(streamWrite);

                    entityRef.ServerVersion = entityHeader.Version;

                    versionMax++;
                }

                //mark end of file, dont need to close or anything here
                WriteMarker(writerFile, true);
            }
            finally
            {
                if (buffer != null)
                    buffer.Close();
            }

            // This value counts the records written. It is not derived from their versions.
            return versionMax;
        }

        /// <summary>
        /// Apply the changes in the strem to the given lists.
        /// </summary>
        /// <param name="streamRead"></param>
        /// <param name="entities"></param>
        /// <param name="deletes"></param>
        /// <returns></returns>
        public UInt64 ExtractChanges(Stream streamRead, IList<EntityReference<TID, TEntity>> entities, IList<EntityDelete<TID>> deletes)
        {
            BinaryReader readerFile = null;
            EntityBuffer buffer = new EntityBuffer();
            UInt64 recordNumber = 0;
            try
            {
                readerFile = new BinaryReader(streamRead, _encoding, true);
                string marker = ReadMarker(readerFile);
                // Any marker other than the entity marker ends the loop, including the end-of-file
                // marker. A stream that ends without a marker throws EndOfStreamException from
                // ReadString.
                while (marker == ENTITY_MARKER)
                {
                    var entityHeader = ReadEntityHeader(readerFile);

                    // The payload is read even when it is not needed. This moves the stream to the
                    // next marker and lets the checksum be verified.
                    if (entityHeader.Size > 0)
                        buffer.ReadChunk(streamRead, entityHeader.Size);
                    else
                        buffer.ResetEmpty(); // happens if a record got deleted from the master. delete flag will be in header.

                    // Corrupt data throws DataCorruptException before anything is added to the
                    // lists, so the lists may already hold the records read before the bad one.
                    CheckIntegrity(entityHeader, buffer);

                    if (entityHeader.Size > 0)
                    {
                        entities.Add(
                                new EntityReference<TID, TEntity>
                                {
                                    ID = entityHeader.ID,
                                    ServerVersion = entityHeader.Version,
                                    Entity = entityHeader.Size == 0 ? default : _entitySerializer.ReadEntity(buffer.Reader)
                                });

                    }
                    else
                    {
                        deletes.Add(new EntityDelete<TID>
                        {
                            ID = entityHeader.ID,
                            ServerVersion = entityHeader.Version
                        });
                    }

                    recordNumber++;

                    marker = ReadMarker(readerFile);
                }
            }
            finally
            {
                if (readerFile != null)
                {
                    readerFile.Dispose();
                }
                if (buffer != null)
                    buffer.Close();
            }

            return recordNumber;
        }

        /// <summary>
        /// Update the file with the specified updates and deletes. Updates not found within the file are appended as new records.
        /// </summary>
        /// <param name="fileHeader"></param>
        /// <param name="streamRead"></param>
        /// <param name="streamWrite"></param>
        /// <param name="updates"></param>
        /// <param name="deletes"></param>
        /// <returns></returns>
        public FileHeader Update(FileHeader fileHeader, Stream streamRead, Stream streamWrite, IEnumerable<EntityReference<TID, TEntity>> updates, IEnumerable<EntityDelete<TID>> deletes)
        {
            BinaryReader readerFile = null;
            EntityBuffer buffer = new EntityBuffer();
            BinaryWriter writerFile = null;
            ulong recordNumber = 0;
            try
            {
                // create a quick access lookup table for the updates. Key is the ID, Value is the update.
                var updatesByID = updates.ToDictionary(entRef => entRef.ID);

                // create a quick access table for the deletes. Key is the ID, Value is the update
                var deletesByID = deletes == null ? new Dictionary<TID, EntityDelete<TID>>() : deletes.ToDictionary(entRef => entRef.ID);


                readerFile = new BinaryReader(streamRead, _encoding, true);
                writerFile = new BinaryWriter(streamWrite);

                EntityHeader<TID> entityHeader;
                string marker = ReadMarker(readerFile);
                EntityReference<TID, TEntity> updateEntry;
                EntityDelete<TID> deleteEntry;
                UInt64 newVersion;
                bool bufferContainsData;

                while (marker == ENTITY_MARKER)
                {
                    entityHeader = ReadEntityHeader(readerFile);

                    if (entityHeader.Size > 0)
                    {
                        buffer.ReadChunk(streamRead, entityHeader.Size);
                        bufferContainsData = true;
                    }
                    else
                    {
                        buffer.ResetEmpty(); // happens if a record got deleted from the master. delete flag will be in header.
                        bufferContainsData = false;
                    }

                    CheckIntegrity(entityHeader, buffer);

                    // Deletes are checked before updates. If a record is in both lists and the
                    // delete is applied, the record now carries a fresh, higher version with size
                    // 0. A following update with a nonzero ServerVersion then fails the version
                    // test, and the record stays deleted.
                    if (deletesByID.TryGetValue(entityHeader.ID, out deleteEntry))
                    {
                        // A delete is applied only when its ServerVersion is at least the stored
                        // version. An older delete leaves the record as it is, but it is still
                        // removed from the lookup, so it is never applied later in this pass.
                        if (deleteEntry.ServerVersion >= entityHeader.Version)
                        {
                            // the deletion is based on the current version, mark it in the file with a new version.
                            newVersion = fileHeader.RecordVersion++;
                            entityHeader.Version = newVersion;
                            entityHeader.LastUpdate = DateTimeOffset.Now;
                            entityHeader.CheckSum = 0;
                            entityHeader.Size = 0;
                            deleteEntry.ServerVersion = entityHeader.Version;

                            bufferContainsData = false;
                        }

                        deletesByID.Remove(entityHeader.ID);
                    }

                    if (updatesByID.TryGetValue(entityHeader.ID, out updateEntry))
                    {
                        // Only "true" updates are allowed. For insert the file must contain version 0 and size 0 as repesentation of a "non existent" record.

                        if ((updateEntry.ServerVersion == 0 && entityHeader.Size == 0) 
                            || updateEntry.ServerVersion >= entityHeader.Version)
                        {
                            buffer.ResetEmpty();
                            //deleted is already marked via size 0 and no data
                            if (updateEntry.Entity != null)
                                _entitySerializer.WriteEntity(buffer.Writer, updateEntry.Entity);

                            newVersion = fileHeader.RecordVersion++;
                            entityHeader.Version = newVersion;
                            entityHeader.LastUpdate = DateTimeOffset.Now;
                            entityHeader.CheckSum = buffer.CheckSum;
                            entityHeader.Size = buffer.Size;
                            updateEntry.ServerVersion = entityHeader.Version;

                            bufferContainsData = true;
                        }
                        // Removing each matched ID is what makes the loop below treat the leftover
                        // entries as new records.
                        updatesByID.Remove(entityHeader.ID);
                    }


                    //mark start of entity
                    WriteMarker(writerFile, false);

                    //write record header
                    WriteEntityHeader(writerFile, entityHeader);

                    //write the buffer into the file
                    if (bufferContainsData)
                        buffer.WriteChunk(streamWrite);


                    recordNumber++;

                    marker = ReadMarker(readerFile);
                }

                //right now all updated records which are still remaining in updatesByID are new records -> add them to the file
                //ready all new records, "append" them to the file
                foreach (var newEntry in updatesByID)
                {
                    buffer.ResetEmpty();

                    if (newEntry.Value.Entity != null)
                        _entitySerializer.WriteEntity(buffer.Writer, newEntry.Value.Entity);

                    entityHeader = new EntityHeader<TID>()
                    {
                        ID = newEntry.Key,
                        Version = fileHeader.RecordVersion++,
                        LastUpdate = DateTimeOffset.Now,
                        CheckSum = buffer.CheckSum,
                        Size = buffer.Size
                    };

                    //set the updated entity, overwrite any existing version
                    newEntry.Value.ServerVersion = entityHeader.Version;

                    //mark start of entity
                    WriteMarker(writerFile, false);

                    //write record header
                    WriteEntityHeader(writerFile, entityHeader);

                    //write the buffer into the file
                    buffer.WriteChunk(streamWrite);

                    //entities always only have one key (the ID), so they always have a version
                    fileHeader.RecordCount++;

                    recordNumber++;
                }

                //mark end of file
                WriteMarker(writerFile, true);
            }
            finally
            {
                if (readerFile != null)
                {
                    readerFile.Dispose();
                }
                if (buffer != null)
                    buffer.Close();
            }


            return fileHeader;
        }

        /// <summary>
        /// Read all enties with ServerVersion (as version from the file)
        /// </summary>
        /// <param name="streamRead"></param>
        /// <returns></returns>
        public IEnumerable<EntityReference<TID, TEntity>> QueryUpdated(Stream streamRead)
        {
            BinaryReader readerFile = null;
            EntityBuffer entityBuffer = new EntityBuffer();
            ulong recordNumber = 0;
            try
            {
                readerFile = new BinaryReader(streamRead, _encoding, true);
                var marker = ReadMarker(readerFile);
                while (marker == ENTITY_MARKER)
                {
                    var entityHeader = ReadEntityHeader(readerFile);

                    if (entityHeader.Size > 0)
                        entityBuffer.ReadChunk(streamRead, entityHeader.Size);
                    else
                        entityBuffer.ResetEmpty(); // happens if a record got deleted from the master. delete flag will be in header.

                    CheckIntegrity(entityHeader, entityBuffer);

                    // This is an iterator, so nothing is read until enumeration starts. Reading
                    // moves the shared stream along as items are pulled, and the finally block
                    // runs when enumeration ends or the enumerator is disposed.
                    if (entityHeader.Size > 0)
                    {
                        yield return new EntityReference<TID, TEntity>
                        {
                            ID = entityHeader.ID,
                            ServerVersion = entityHeader.Version,
                            Entity = entityHeader.Size == 0 ? default : _entitySerializer.ReadEntity(entityBuffer.Reader)
                        };

                    }

                    recordNumber++;

                    marker = ReadMarker(readerFile);
                }
            }
            finally
            {
                if (readerFile != null)
                {
                    readerFile.Dispose();
                }
                if (entityBuffer != null)
                    entityBuffer.Close();
            }
        }

        /// <summary>
        /// Read all deleted entries (entities with 0 lenght as representation of a deletion marker)
        /// </summary>
        /// <param name="streamRead"></param>
        /// <returns></returns>
        public IEnumerable<EntityDelete<TID>> QueryDeleted(Stream streamRead)
        {
            BinaryReader readerFile = null;
            EntityBuffer entityBuffer = new EntityBuffer();
            ulong recordNumber = 0;
            try
            {
                readerFile = new BinaryReader(streamRead, _encoding, true);
                var marker = ReadMarker(readerFile);
                while (marker == ENTITY_MARKER)
                {
                    var entityHeader = ReadEntityHeader(readerFile);

                    if (entityHeader.Size > 0)
                        entityBuffer.ReadChunk(streamRead, entityHeader.Size);
                    else
                        entityBuffer.ResetEmpty(); // happens if a record got deleted from the master. delete flag will be in header.

                    CheckIntegrity(entityHeader, entityBuffer);

                    // A record with size 0 is a deletion marker, and only those are returned here.
                    if (entityHeader.Size == 0)
                    {
                        yield return new EntityDelete<TID>
                        {
                            ID = entityHeader.ID,
                            ServerVersion = entityHeader.Version
                        };

                    }

                    recordNumber++;

                    marker = ReadMarker(readerFile);
                }
            }
            finally
            {
                if (readerFile != null)
                {
                    readerFile.Dispose();
                }
                if (entityBuffer != null)
                    entityBuffer.Close();
            }

        }

        public IEnumerable<EntityReference<TID, TEntity>> QueryEntity(Stream streamRead, Func<EntityHeader<TID>, bool> query)
        {
            BinaryReader readerFile = null;
            EntityBuffer entityBuffer = new EntityBuffer();
            ulong recordNumber = 0;
            try
            {
                readerFile = new BinaryReader(streamRead, _encoding, true);
                var marker = ReadMarker(readerFile);
                while (marker == ENTITY_MARKER)
                {
                    var entityHeader = ReadEntityHeader(readerFile);

                    if (entityHeader.Size > 0)
                        entityBuffer.ReadChunk(streamRead, entityHeader.Size);
                    else
                        entityBuffer.ResetEmpty(); // happens if a record got deleted from the master. delete flag will be in header.

                    CheckIntegrity(entityHeader, entityBuffer);

                    // The query sees only the header. The entity is deserialized only for matching
                    // records with a nonzero size, and deleted matches come back with a default
                    // Entity.
                    if (query(entityHeader))
                    {
                        yield return new EntityReference<TID, TEntity>
                        {
                            ID = entityHeader.ID,
                            ServerVersion = entityHeader.Version,
                            Entity = entityHeader.Size == 0 ? default : _entitySerializer.ReadEntity(entityBuffer.Reader)
                        };
                    }

                    recordNumber++;

                    marker = ReadMarker(readerFile);
                }
            }
            finally
            {
                if (readerFile != null)
                {
                    readerFile.Dispose();
                }
                if (entityBuffer != null)
                    entityBuffer.Close();
            }
        }

        /// <summary>
        /// Query only the headers of the entities.
        /// </summary>
        /// <param name="streamRead"></param>
        /// <returns></returns>
        public IEnumerable<EntityHeader<TID>> QueryHeader(Stream streamRead)
        {
            BinaryReader readerFile = null;
            EntityBuffer entityBuffer = new EntityBuffer();
            ulong recordNumber = 0;
            try
            {
                readerFile = new BinaryReader(streamRead, _encoding, true);
                var marker = ReadMarker(readerFile);
                while (marker == ENTITY_MARKER)
                {
                    var entityHeader = ReadEntityHeader(readerFile);

                    if (entityHeader.Size > 0)
                        entityBuffer.ReadChunk(streamRead, entityHeader.Size);
                    else
                        entityBuffer.ResetEmpty(); // happens if a record got deleted from the master. delete flag will be in header.

                    CheckIntegrity(entityHeader, entityBuffer);

                    // Headers are yielded after the checksum check, so a corrupt record throws
                    // before it is yielded.
                    yield return entityHeader;

                    recordNumber++;

                    marker = ReadMarker(readerFile);
                }
            }
            finally
            {
                if (readerFile != null)
                {
                    readerFile.Dispose();
                }
                if (entityBuffer != null)
                    entityBuffer.Close();
            }

        }

        /// <summary>
        /// Analyse the min and max versions of the enties in the data file.
        /// </summary>
        /// <param name="streamRead"></param>
        /// <param name="includeDeleted"></param>
        /// <returns></returns>
        public VersionSpan QueryVersionSpan(Stream streamRead, bool includeDeleted)
        {
            VersionSpan versionSpan = new VersionSpan() { Count = 0, CheckVersion = null, MinVersion = null, MaxVersion = null };

            BinaryReader readerFile = null;
            EntityBuffer entityBuffer = new EntityBuffer();
            ulong recordNumber = 0; // index of the entity, only used to debug
            try
            {
                readerFile = new BinaryReader(streamRead, _encoding, true);
                string marker;

                try
                {
                    // Only an empty data area is tolerated here. A missing first marker returns
                    // the empty span with Count 0 and null versions, while truncation later on
                    // still throws.
                    marker = ReadMarker(readerFile);
                }
                catch (EndOfStreamException)
                { 
                    // Returning from inside the try still runs the finally block, so the reader
                    // and buffer are released.
                    return versionSpan;
                }

                while (marker == ENTITY_MARKER)
                {
                    var entityHeader = ReadEntityHeader(readerFile);

                    if (entityHeader.Size > 0)
                        entityBuffer.ReadChunk(streamRead, entityHeader.Size);
                    else
                        entityBuffer.ResetEmpty();

                    CheckIntegrity(entityHeader, entityBuffer);

                    //deleted entities only count if requested
                    if (entityHeader.Size > 0 | includeDeleted)
                    {
                        // Starting from UInt64.MaxValue makes the first counted record set
                        // MinVersion.
                        if (entityHeader.Version < versionSpan.MinVersion.GetValueOrDefault(UInt64.MaxValue))
                            versionSpan.MinVersion = entityHeader.Version;

                        // CheckVersion is the sum of the counted versions and can be compared
                        // between copies. Example: versions 3, 5 and 9 give Min 3, Max 9, Count 3
                        // and CheckVersion 17. The sum wraps around silently in an unchecked
                        // context.
                        versionSpan.CheckVersion = versionSpan.CheckVersion.HasValue ? versionSpan.CheckVersion.Value + entityHeader.Version : entityHeader.Version;

                        versionSpan.Count++;

                        // Starting from 0 makes the first counted record set MaxVersion.
                        if (entityHeader.Version > versionSpan.MaxVersion.GetValueOrDefault(0))
                            versionSpan.MaxVersion = entityHeader.Version;

                    }

                    recordNumber++;

                    marker = ReadMarker(readerFile);
                }


            }
            finally
            {
                if (readerFile != null)
                {
                    readerFile.Dispose();
                }
                if (entityBuffer != null)
                    entityBuffer.Close();
            }

            return versionSpan;
        }

        #region Private Methods

        private void CheckIntegrity(EntityHeader<TID> entityHeader, EntityBuffer entityBuffer)
        {
            // Both the header and the buffer hold the checksum of the payload. Records with size 0
            // compare against the checksum of the empty buffer.
            if (entityHeader.CheckSum != entityBuffer.CheckSum)
                throw new DataCorruptException("Checksum failed");
        }


        /// <summary>
        /// Read the entity header from the stream.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private EntityHeader<TID> ReadEntityHeader(BinaryReader reader)
        {
            // The field order must match WriteEntityHeader: ID as the serializer writes it, then
            // version, LastUpdate, checksum and size.
            return new EntityHeader<TID>
            {
                ID = _entitySerializer.ReadID(reader),
                Version = reader.ReadUInt64(),
                LastUpdate = BinaryStorageHelper.ReadDateTimeOffset(reader),
                CheckSum = reader.ReadInt32(),
                Size = reader.ReadInt32()
            };
        }

        private void WriteEntityHeader(BinaryWriter writer, EntityHeader<TID> entityHeader)
        {
            _entitySerializer.WriteID(writer, entityHeader.ID);
            writer.Write(entityHeader.Version);
            BinaryStorageHelper.Write(writer, entityHeader.LastUpdate);
            writer.Write(entityHeader.CheckSum);
            writer.Write(entityHeader.Size);
        }

        private String ReadMarker(BinaryReader reader)
        {
            // Markers are length-prefixed strings, so a marker is read as a whole string and not
            // as a fixed number of raw bytes.
            return reader.ReadString();
        }


        private void WriteMarker(BinaryWriter writer, bool lastEntity)
        {
            if (lastEntity)
                writer.Write(FILE_END_MARKER);
            else
                writer.Write(ENTITY_MARKER);
        }

        #endregion

    }
}
