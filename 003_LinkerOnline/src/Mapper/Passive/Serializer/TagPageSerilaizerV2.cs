/*
 * Reads and writes tag-page entries for the sync store, keyed by a Guid location and a 64-bit page
 * ID, with an Int32 order as the whole body. The binary layout matches the folder-page serializer,
 * and each read must follow its write order.
 */
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using WelmeLio.Core.IO.SyncStore.Contract.Interface;
using WelmeLio.Core.IO.SyncStore.Helper;
using System.Text;

namespace Linker.Online.Mapper.Passive.Serializer
{
    public class TagPageSerilaizerV2 : IEntitySerializer<LocationKey, TagPageData>
    {
        public string IDToString(LocationKey tID)
        {
            StringBuilder buffer = new StringBuilder();

            // PageID 42 gives {<location guid>,42}, with the Guid in its default hyphenated form.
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
            // The location Guid goes first, then the eight-byte page ID; ReadID expects that
            // order.
            BinaryStorageHelper.Write(writer, tID.LocationID);
            writer.Write(tID.PageID);
        }

        public TagPageData ReadEntity(System.IO.BinaryReader reader)
        {
            return new TagPageData()
            {
                Order = reader.ReadInt32()
            };
        }

        public void WriteEntity(System.IO.BinaryWriter writer, TagPageData entity)
        {
            writer.Write(entity.Order);
        }
    }
}
