/*
 * Describes one error as a numeric status, a code, detail text and a map of extra values.
 */
using System.Collections.Generic;

namespace WelmeLio.Core.REST.Shared.Model
{
    public class ErrorEntry
    {
        public int Status { get; set; }
        public string Code { get; set; }
        public string Detail { get; set; }
        public Dictionary<string, object> AdditionalData { get; set; }
    }
}
