/*
 * Declares matching binary read and write operations for TID identifiers and TEntity values, plus
 * a way to turn an identifier into a string.
 */
using System.IO;

namespace WelmeLio.Core.IO.SyncStore.Contract.Interface
{
    public interface IEntitySerializer<TID, TEntity>
    {
        string IDToString(TID tID);
        TID ReadID(BinaryReader reader);
        void WriteID(BinaryWriter writer, TID tID);
        TEntity ReadEntity(BinaryReader reader);
        void WriteEntity(BinaryWriter writer, TEntity entity);
    }
}
