/*
 * Fields describing one stored entity record: ID, version, update time, checksum, size.
 */
using System;

namespace WelmeLio.Core.IO.SyncStore.ModelFile
{
    public struct EntityHeader<TID>
    {
        public TID ID;
        public UInt64 Version;
        public DateTimeOffset LastUpdate;
        public Int32 CheckSum;
        public Int32 Size;
    }
}
