/*
 * Stores folders in the sync store keyed by Guid; the entity is written as parent Guid, then name
 * string, then Int32 depth. Reads mirror that order field by field, so adding a field means
 * changing both sides at the same position.
 */
using Linker.Online.Model.Sync.Passive.Entity;
using WelmeLio.Core.IO.SyncStore.Contract.Interface;
using WelmeLio.Core.IO.SyncStore.Helper;
using System;
using System.Text;

namespace Linker.Online.Mapper.Passive.Serializer
{
    public class FolderSerilaizerV2 : IEntitySerializer<Guid, FolderData>
    {
        public string IDToString(Guid tID)
        {
            StringBuilder buffer = new StringBuilder();

            // Wraps the Guid in braces, in its default hyphenated format.
            buffer.Append("{");
            buffer.Append(tID);
            buffer.Append("}");

            return buffer.ToString();
        }

        public Guid ReadID(System.IO.BinaryReader reader)
        {
            return BinaryStorageHelper.ReadGuid(reader);
        }

        public void WriteID(System.IO.BinaryWriter writer, Guid tID)
        {
            BinaryStorageHelper.Write(writer, tID);
        }

        public FolderData ReadEntity(System.IO.BinaryReader reader)
        {
            return new FolderData()
            {
                ParentID = BinaryStorageHelper.ReadGuid(reader),
                Name = reader.ReadString(),
                Depth = reader.ReadInt32()
            };
        }

        public void WriteEntity(System.IO.BinaryWriter writer, FolderData entity)
        {
            BinaryStorageHelper.Write(writer, entity.ParentID);
            // BinaryWriter.Write(string) writes a length prefix and throws on null, so Name must
            // be set before saving.
            writer.Write(entity.Name);
            writer.Write(entity.Depth);
        }
    }
}
