/*
 * Holds the Home folder ID, which LinkViewFolder.NameComparer sorts before every other folder.
 */
using System;
namespace Linker.Storage.Contract.Constant
{
    public class KnownFolder
    {
        public static readonly Guid Home = Guid.Empty;
        public KnownFolder()
        {
        }
    }
}
