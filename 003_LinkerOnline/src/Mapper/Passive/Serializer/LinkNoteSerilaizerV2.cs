/*
 * Stores link notes keyed by a 64-bit ID, with the note as the entity's only field. The ID is
 * written as raw Int64 bytes and the note as a length-prefixed string, and both are read back in
 * the same order.
 */
using Linker.Online.Model.Sync.Passive.Entity;
using WelmeLio.Core.IO.SyncStore.Contract.Interface;
using System.Text;

namespace Linker.Online.Mapper.Passive.Serializer
{
    public class LinkNoteSerilaizerV2 : IEntitySerializer<long, LinkNoteData>
    {
        public string IDToString(long tID)
        {
            StringBuilder buffer = new StringBuilder();

            // A key of 42 gives the text {42}.
            buffer.Append("{");
            buffer.Append(tID);
            buffer.Append("}");

            return buffer.ToString();
        }

        public long ReadID(System.IO.BinaryReader reader)
        {
            return reader.ReadInt64();
        }

        public void WriteID(System.IO.BinaryWriter writer, long tID)
        {
            writer.Write(tID);
        }

        public LinkNoteData ReadEntity(System.IO.BinaryReader reader)
        {
            return new LinkNoteData()
            {
                Note = reader.ReadString()
            };
        }

        public void WriteEntity(System.IO.BinaryWriter writer, LinkNoteData entity)
        {
            // A null Note throws here, as BinaryWriter.Write(string) does for any null string.
            writer.Write(entity.Note);
        }
    }
}
