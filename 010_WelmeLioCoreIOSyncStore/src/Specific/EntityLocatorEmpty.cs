using WelmeLio.Core.IO.SyncStore.Contract.Interface;

namespace WelmeLio.Core.IO.SyncStore.Specific
{
    /// <summary>
    /// Empty locator that returns a default path
    /// </summary>
    public class EntityLocatorEmpty : IEntityLocator
    {
        /// <summary>
        /// An empty path combined onto a root leaves the root unchanged.
        /// </summary>
        public string Path 
        { 
            get
            {
                return string.Empty;
            }
        }
    }

}
