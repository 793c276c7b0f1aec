/*
 * Declares a store of byte streams keyed by file name, which callers open for reading or writing,
 * remove one at a time or all at once, and query by prefix or existence.
 */
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.IO.SyncStore.Contract.Interface
{
    public interface IBinaryStorage
    {
        Stream OpenRead(string fileName, bool lockFile);
        Stream OpenWrite(string fileName);
        void Delete(string fileName);
        IEnumerable<string> List(string filePrefix);
        void Empty();
        bool FileExists(string fileName);
    }
}
