/*
 * Base for query models that carry a typed ID for IIdenifiable.
 */
using WelmeLio.Core.Collections.Interfaces;

namespace Linker.Online.Model.Shared.Common
{
    public class BaseQuery<T> : IIdenifiable<T>
    {
        public T ID { get; set; }
    }
}
