/*
 * Keeps all entities of one type in a single data file in an IBinaryStorage, with a header file
 * named after the type plus ".head" that records which data file is current. PutChanges reads the
 * header and writes a new timestamped ".data" file, either rewritten from the current one with the
 * updates and deletes or created from the updates alone. It then rereads the header and throws
 * UpdateConflictException if the header no longer names the file it read. Otherwise it points the
 * header at the new file and deletes the type's other data files. The read methods open whichever
 * file the header names and filter its records through the accessor.
 */
using WelmeLio.Core.IO.SyncStore.Contract.Interface;
using WelmeLio.Core.IO.SyncStore.Contract.Model;
using WelmeLio.Core.IO.SyncStore.Errors;
using WelmeLio.Core.IO.SyncStore.ModelFile;
using WelmeLio.Shared.Core.ExtensionsContainer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelmeLio.Core.IO.SyncStore.Engine
{
    public class FileStore<TID,TEntity>
    {
        /// <summary>
        /// Backing storage that holds both the header file and the data files.
        /// </summary>
        IBinaryStorage _fileStore;
        /// <summary>
        /// Reads and writes the header and entity records, using the serializer passed to the
        /// constructor.
        /// </summary>
        FileAcessor<TID, TEntity> _fileAccessor;

        public FileStore(IBinaryStorage fileStore, IEntitySerializer<TID,TEntity> entitySerializer)
        {
            _fileStore = fileStore;
            _fileAccessor = new FileAcessor<TID, TEntity>(entitySerializer);
        }

        /// <summary>
        /// Returns a header read from storage, or a new one from CreateHeader when OpenRead returns
        /// null, so a type that has never been written still gets a header to work with.
        /// </summary>
        private FileHeader FetchHeader()
        {
            FileHeader fileHeader = null;
            Stream streamRead = null;
            var fileName = GetHeaderFileName();
            try
            {
                streamRead = _fileStore.OpenRead(fileName, false);
                if(streamRead!=null)
                {
                    fileHeader = _fileAccessor.ReadHeader(streamRead);
                }
                else
                {
                    fileHeader = _fileAccessor.CreateHeader();
                }
            }
            finally
            {
                if(streamRead!=null)
                {
                    streamRead.Dispose();
                }
            }
            return fileHeader;
        }

        /// <summary>
        /// If OpenWrite returns null, nothing is written and no error is raised.
        /// </summary>
        private void PutHeader(FileHeader fileHeader)
        {
            Stream streamWrite = null;
            try
            {
                streamWrite = _fileStore.OpenWrite(GetHeaderFileName());
                if(streamWrite!=null)
                {
                    _fileAccessor.WriteHeader(streamWrite,fileHeader);
                }
            }
            finally
            {
                if(streamWrite!=null)
                {
                    streamWrite.Dispose();
                }
            }
        }

        /// <summary>
        /// The new file is fully written and closed before the header changes, so readers that open
        /// the file named by the header never see a partly written file.
        /// </summary>
        public void PutChanges(IEnumerable<EntityReference<TID,TEntity>> updates, IEnumerable<EntityDelete<TID>> deletes)
        {
            var fileHeader = FetchHeader();

            string readFileName = null;
            string writeFileName = null;
            Stream streamRead = null;
            Stream streamWrite = null;
            readFileName = GetReadFileName(fileHeader);
            try
            {
                writeFileName = GetUpdateFileName();
                // A null name means the header points at no data file yet, so Create builds the
                // file from the updates alone and the deletes are not used.
                if(readFileName!=null)
                {
                    streamRead = _fileStore.OpenRead(readFileName, true);
                    streamWrite = _fileStore.OpenWrite(writeFileName);
                    _fileAccessor.Update(fileHeader, streamRead, streamWrite, updates, deletes);
                }
                else
                {
                    streamWrite = _fileStore.OpenWrite(writeFileName);
                    _fileAccessor.Create(fileHeader, streamWrite, updates);
                }
                // This changes only the in-memory header; it reaches storage in PutHeader after
                // the streams are closed.
                fileHeader.DataFileName = writeFileName;
            }
            finally
            {
                if(streamRead!=null)
                {
                    streamRead.Dispose();
                }
                if(streamWrite!=null)
                {
                    streamWrite.Dispose();
                }
            }
            // The order matters: the header is rechecked first, then rewritten, then other files
            // are removed. If the check throws, the header and the old file stay as they were, and
            // the new file is left in storage until a later successful call's cleanup deletes it.
            OldHeaderCheck(readFileName);
            PutHeader(fileHeader);
            OldFileCleanup(writeFileName);
        }

        /// <summary>
        /// Runs lazily as an iterator, so the header is read on the first MoveNext rather than at
        /// call time, and the finally block closes the stream when enumeration ends or the
        /// enumerator is disposed. Only records whose Size is above zero are yielded.
        /// </summary>
        public IEnumerable<EntityReference<TID,TEntity>> FetchCurrent()
        {
            var header = FetchHeader();
            Stream streamRead = null;
            if(!header.CanOpen())
            {
                yield break;
            }
            try
            {
                streamRead = _fileStore.OpenRead(GetReadFileName(header), false);
                if(streamRead!=null)
                {
                    foreach(var item in _fileAccessor.QueryEntity(streamRead, (head) =>
                    {
                        return head.Size>0;
                    }))
                    {
                        yield return item;
                    }
                }
            }
            finally
            {
                if(streamRead!=null)
                {
                    streamRead.Dispose();
                }
            }
            yield break;
        }

        /// <summary>
        /// Same as FetchCurrent, but every record is yielded whatever its size.
        /// </summary>
        public IEnumerable<EntityReference<TID, TEntity>> FetchAll()
        {
            var header = FetchHeader();
            Stream streamRead = null;
            if (!header.CanOpen())
            {
                yield break;
            }
            try
            {
                streamRead = _fileStore.OpenRead(GetReadFileName(header), false);
                if (streamRead != null)
                {
                    foreach (var item in _fileAccessor.QueryEntity(streamRead, (head) =>
                    {
                        return true;
                    }))
                    {
                        yield return item;
                    }
                }
            }
            finally
            {
                if (streamRead != null)
                {
                    streamRead.Dispose();
                }
            }
            yield break;
        }

        /// <summary>
        /// The bound is inclusive: with changeVersion 5, records at version 5, 6 and up are
        /// yielded.
        /// </summary>
        public IEnumerable<EntityReference<TID, TEntity>> FetchChanges(ulong changeVersion)
        {
            var header = FetchHeader();
            Stream streamRead = null;
            if (!header.CanOpen())
            {
                yield break;
            }
            try
            {
                streamRead = _fileStore.OpenRead(GetReadFileName(header), false);
                if (streamRead != null)
                {
                    foreach (var item in _fileAccessor.QueryEntity(streamRead, (head) =>
                    {
                        return head.Version >= changeVersion;
                    }))
                    {
                        yield return item;
                    }
                }
            }
            finally
            {
                if (streamRead != null)
                {
                    streamRead.Dispose();
                }
            }
            yield break;
        }

        /// <summary>
        /// Unlike the iterators, this runs at once. It returns an empty VersionSpan when the header
        /// reports it cannot be opened, and null when OpenRead returns null.
        /// </summary>
        public VersionSpan FetchVersions()
        {
            var fileHeader = FetchHeader();
            Stream streamRead = null;
            if (!fileHeader.CanOpen())
            {
                return new VersionSpan();
            }
            try
            {
                streamRead = _fileStore.OpenRead(GetReadFileName(fileHeader), false);
                if (streamRead != null)
                {
                    return _fileAccessor.QueryVersionSpan(streamRead, false);
                }
            }
            finally
            {
                if(streamRead!=null)
                {
                    streamRead.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Removes every ".data" file of the type through ListUpdateFiles; the header file is not
        /// deleted.
        /// </summary>
        public void DeleteData()
        {
            var type = typeof(TEntity);
            var files = ListUpdateFiles(type);
            for(var i=0; i< files.Count; i++)
            {
                _fileStore.Delete(files[i]);
            }
        }

        private string GetHeaderFileName()
        {
            var type = typeof(TEntity);
            var name = $"{type.Name}.head";
            return name;
        }

        private string GetReadFileName(FileHeader fileHeader)
        {
            if(!string.IsNullOrEmpty(fileHeader.DataFileName))
            {
                return fileHeader.DataFileName;
            }
            return null;
        }

        /// <summary>
        /// Uses local time. Time-of-day ticks are padded to 12 digits, which fits the largest value
        /// in a day, so names of the same type sort by time. For example, one second after midnight
        /// gives 10000000 ticks, written as 000010000000. Two calls in the same tick produce the
        /// same name.
        /// </summary>
        private string GetUpdateFileName()
        {
            var type = typeof(TEntity);
            var date = DateTime.Now;

            var name = $"{type.Name}-{date.Year:0000}-{date.Month:00}-{date.Day:00}-{date.TimeOfDay.Ticks:000000000000}.data";

            return name;
        }

        /// <summary>
        /// Passes when both names are empty, or when they match exactly. Example: a writer read
        /// data file "A", and another writer has since moved the header to "B"; "B" does not equal
        /// "A", so this throws.
        /// </summary>
        public void OldHeaderCheck(string validFileName)
        {
            var fileHeader = FetchHeader();
            if (string.IsNullOrEmpty(fileHeader?.DataFileName) && string.IsNullOrEmpty(validFileName))
            {
                return;
            }
            if(string.Equals(fileHeader?.DataFileName, validFileName))
            {
                return;
            }
            throw new UpdateConflictException("Update conflict");
        }

        /// <summary>
        /// Deletes the type's data files except the one named.
        /// </summary>
        private void OldFileCleanup(string fileExcept)
        {
            // fileExcept is the file the header now names, so the current data is kept.
            var type = typeof(TEntity);
            var files = ListUpdateFiles(type);
            for (var i = 0; i < files.Count; i++)
            {
                if (!string.Equals(files[i],fileExcept))
                {
                    _fileStore.Delete(files[i]);
                }
            }
        }

        /// <summary>
        /// The prefix is the bare type name, so the header file and any type whose name starts with
        /// the same text are included as well.
        /// </summary>
        private List<string> ListAllFiles(Type typeEntity)
        {
            var list = _fileStore.List(typeEntity.Name)
                .OrderBy((name) =>
                {
                    return name;
                })
                .ToList();

            return list;
        }

        private List<string> ListUpdateFiles(Type typeEntity)
        {
            // Only names ending in ".data" are kept, which excludes the header from listing and
            // deletion. The prefix ends with the "-" of the data file names, so the files of
            // another entity whose name starts with the same text are not listed.
            var list = _fileStore.List(typeEntity.Name + "-")
                .Where((name) =>
                {
                    return name.EndsWith(".data");
                })
                .OrderBy((name) =>
                {
                    return name;
                })
                .ToList();

            return list;
        }
    }
}
