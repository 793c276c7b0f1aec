/*
 * Builds a multi-line text report of a remote API exception: its type name, then one tab-indented
 * "[status] code: detail" line per decoded error entry, with each entry's extra key/value pairs on
 * double-tab lines below.
 */
using System.Text;
using WelmeLio.Core.REST.Client.Errors.Shared;

namespace WelmeLio.Core.REST.Client.Helper
{
    /// <summary>
    /// Static helper for formatting errors.
    /// </summary>
    public static class ErrorFormatter
    {
        /// <summary>
        /// Extension that formats the error for output.
        /// </summary>
        public static string FormatError(this RemoteAPIException remoteApiException)
        {
            var sb = new StringBuilder();
            sb.Append(remoteApiException.GetType().Name);

            // ErrorEntries decodes the exception message as JSON; when that fails or the message
            // is empty, this loop runs zero times and only the type name, such as
            // "NotFoundException", is returned.
            foreach (var error in remoteApiException.ErrorEntries)
            {
                // The newline goes before each entry, not after, so the result never ends with a
                // trailing line break.
                sb.AppendLine();
                sb.Append('\t');
                sb.Append("[");
                sb.Append(error.Status);
                sb.Append("] ");
                sb.Append(error.Code);
                sb.Append(": ");
                sb.Append(error.Detail);

                foreach (var pair in error.AdditionalData)
                {
                    sb.AppendLine();
                    sb.Append("\t\t");
                    sb.Append(pair.Key);
                    sb.Append(": ");
                    sb.Append(pair.Value);
                }
            }

            return sb.ToString();
        }
    }
}
