/*
 * Serializes links for the sync store, keyed by a pair of Int64 values, site ID and page ID. An
 * entity is written as page fields then site fields, through plain BinaryWriter calls or
 * BinaryStorageHelper pairs, and ReadEntity rebuilds PageData and SiteData by reading back in
 * exactly that sequence.
 */
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using Linker.Online.Model.Sync.Passive.Entity.LinkParts;
using WelmeLio.Core.IO.SyncStore.Contract.Interface;
using WelmeLio.Core.IO.SyncStore.Helper;
using System.Text;

namespace Linker.Online.Mapper.Passive.Serializer
{
    public class LinkSerilaizerV2 : IEntitySerializer<LinkKey, LinkData>
    {
        public string IDToString(LinkKey tID)
        {
            StringBuilder buffer = new StringBuilder();

            // Site 7 and page 42 render as {7,42}, site first.
            buffer.Append("{");
            buffer.Append(tID.SiteID);
            buffer.Append(",");
            buffer.Append(tID.PageID);
            buffer.Append("}");

            return buffer.ToString();
        }

        public LinkKey ReadID(System.IO.BinaryReader reader)
        {
            // SiteID is read before PageID, matching WriteID; swapping the order on either side
            // would silently exchange the two IDs.
            return new LinkKey()
            {
                SiteID = reader.ReadInt64(),
                PageID = reader.ReadInt64()
            };
        }

        public void WriteID(System.IO.BinaryWriter writer, LinkKey tID)
        {
            writer.Write(tID.SiteID);
            writer.Write(tID.PageID);
        }

        public LinkData ReadEntity(System.IO.BinaryReader reader)
        {
            // Each read call here pairs with one write call in WriteEntity at the same position:
            // ReadStringEmpty with WriteEmpty, and each nullable reader with the matching Write
            // overload.
            return new LinkData()
            {
                Page = new PageData()
                {
                    Path = reader.ReadString(),
                    Name = BinaryStorageHelper.ReadStringEmpty(reader),
                    Description = BinaryStorageHelper.ReadStringEmpty(reader),
                    Rating = BinaryStorageHelper.ReadNullableInt(reader),
                    DateExpires = BinaryStorageHelper.ReadNullableDateTimeOffset(reader),
                    DateLastClick = BinaryStorageHelper.ReadNullableDateTimeOffset(reader),
                },
                Site = new SiteData()
                {
                    Path = reader.ReadString(),
                    Description = BinaryStorageHelper.ReadStringEmpty(reader),
                    Rating = BinaryStorageHelper.ReadNullableInt(reader),
                }
            };
        }

        public void WriteEntity(System.IO.BinaryWriter writer, LinkData entity)
        {
            // Page and Site must both be non-null, and each Path is written with plain Write,
            // which throws on a null string.
            writer.Write(entity.Page.Path);
            BinaryStorageHelper.WriteEmpty(writer, entity.Page.Name);
            BinaryStorageHelper.WriteEmpty(writer, entity.Page.Description);
            BinaryStorageHelper.Write(writer, entity.Page.Rating);
            BinaryStorageHelper.Write(writer, entity.Page.DateExpires);
            BinaryStorageHelper.Write(writer, entity.Page.DateLastClick);

            writer.Write(entity.Site.Path);
            BinaryStorageHelper.WriteEmpty(writer, entity.Site.Description);
            BinaryStorageHelper.Write(writer, entity.Site.Rating);
        }
    }
}
