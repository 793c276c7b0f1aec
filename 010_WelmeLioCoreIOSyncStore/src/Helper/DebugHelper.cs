/*
 * Renders the header entries a file accessor reads from a stream as debug text: the entity type
 * name, then one tab-indented line per entry with kind, ID and bracketed version.
 */
using System;
using System.IO;
using System.Text;
using WelmeLio.Core.IO.SyncStore.Engine;

namespace WelmeLio.Core.IO.SyncStore.Helper
{
    /// <summary>
    /// Content routines that are helpful in debugging.
    /// </summary>
    public static class DebugHelper
    {
        public static string CompileChanges<TID, TEntity>(this FileAcessor<TID, TEntity> fileAcessor, Stream streamRead)
        {
            StringBuilder sb = new StringBuilder();
            int entryCount = 0;

            sb.Append(typeof(TEntity).Name);
            sb.Append(" - data:");
            foreach (var item in fileAcessor.QueryHeader(streamRead))
            {
                sb.AppendLine();
                sb.Append("\t");
                // A size of zero or less is reported as DELETE; any positive size as UPDATE.
                sb.Append(item.Size > 0 ? "UPDATE" : "DELETE");
                sb.Append(": ");
                sb.Append(fileAcessor.Serializer.IDToString(item.ID));
                sb.Append(" [");
                sb.Append(item.Version);
                sb.Append("]");
                entryCount++;
            }
            // With no entries the text stays on one line ending in " - data: empty".
            if (entryCount == 0)
            {
                sb.Append(" empty");
            }

            return sb.ToString();
        }
    }
}
