/*
 * Reads and writes folder-page entries for the sync store: the key is a Guid location plus a
 * 64-bit page ID, and the body is only an Int32 order. ReadID and ReadEntity must read fields in
 * exactly the order WriteID and WriteEntity write them, or every later byte is read at the wrong
 * position.
 */
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using WelmeLio.Core.IO.SyncStore.Contract.Interface;
using WelmeLio.Core.IO.SyncStore.Helper;
using System.Text;

namespace Linker.Online.Mapper.Passive.Serializer
{
    public class FolderPageSerilaizerV2 : IEntitySerializer<LocationKey, FolderPageData>
    {
        public string IDToString(LocationKey tID)
        {
            StringBuilder buffer = new StringBuilder();

            // Produces text such as {<location guid>,42} for PageID 42, with the Guid appended in
            // its default hyphenated form.
            buffer.Append("{");
            buffer.Append(tID.LocationID);
            buffer.Append(",");
            buffer.Append(tID.PageID);
            buffer.Append("}");

            return buffer.ToString();
        }

        public LocationKey ReadID(System.IO.BinaryReader reader)
        {
            return new LocationKey()
            {
                LocationID = BinaryStorageHelper.ReadGuid(reader),
                PageID = reader.ReadInt64()
            };
        }

        public void WriteID(System.IO.BinaryWriter writer, LocationKey tID)
        {
            BinaryStorageHelper.Write(writer, tID.LocationID);
            writer.Write(tID.PageID);
        }

        public FolderPageData ReadEntity(System.IO.BinaryReader reader)
        {
            return new FolderPageData()
            {
                Order = reader.ReadInt32()
            };
        }

        public void WriteEntity(System.IO.BinaryWriter writer, FolderPageData entity)
        {
            writer.Write(entity.Order);
        }
    }
}
