using System;

namespace Linker.Storage.Contract.Interface.Common
{
    /// <summary>
    /// A link identity that compares equal to any other with the same site and page IDs
    /// </summary>
    public interface ILinkIDEquate
        : ILinkID, IEquatable<ILinkIDEquate>
    {
    }
}
