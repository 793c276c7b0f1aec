/*
 * Stores tags keyed by Guid, with the entity laid out as a length-prefixed name followed by an
 * Int32 display color. ReadEntity reads the fields back in the order WriteEntity writes them.
 */
using Linker.Online.Model.Sync.Passive.Entity;
using WelmeLio.Core.IO.SyncStore.Contract.Interface;
using WelmeLio.Core.IO.SyncStore.Helper;
using System;
using System.Text;

namespace Linker.Online.Mapper.Passive.Serializer
{
    public class TagSerilaizerV2 : IEntitySerializer<Guid, TagData>
    {
        public string IDToString(Guid tID)
        {
            StringBuilder buffer = new StringBuilder();

            // Output is the Guid in braces, in its default hyphenated format.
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

        public TagData ReadEntity(System.IO.BinaryReader reader)
        {
            return new TagData()
            {
                Name = reader.ReadString(),
                DisplayColor = reader.ReadInt32()
            };
        }

        public void WriteEntity(System.IO.BinaryWriter writer, TagData entity)
        {
            // Name must be non-null, since BinaryWriter.Write(string) throws on null.
            writer.Write(entity.Name);
            writer.Write(entity.DisplayColor);
        }
    }
}
