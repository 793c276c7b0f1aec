using System;

namespace Linker.Engine.AsyncOperation.OnlineSync.Constant
{
    /// <summary>
    /// Define online storage Entity flags, to be used for synchronisation
    /// </summary>
    [Flags()]
    public enum SyncEntity
    {
        /// <summary>
        /// None value 0
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Tags value 1
        /// </summary>
        Tag = 0x001,

        /// <summary>
        /// Folders value 2
        /// </summary>
        Folder = 0x002,

        /// <summary>
        /// Tag Pages value 4
        /// </summary>
        TagPage = 0x004,

        /// <summary>
        /// Folder pages value 8
        /// </summary>
        FolderPage = 0x008,

        /// <summary>
        /// Links value 16
        /// </summary>
        Link = 0x010,

        /// <summary>
        /// Link Notes value 32
        /// </summary>
        LinkNote = 0x020,

        /// <summary>
        /// All value 63
        /// </summary>
        All = 0x3F,

        /// <summary>
        /// Search value 64
        /// </summary>
        Search = 0x040,

        /// <summary>
        /// Selected link value 128
        /// </summary>
        SelectedLink = 0x080,

        /// <summary>
        /// Source information value 256
        /// </summary>
        SourceInformation = 0x100,

        /// <summary>
        /// Link count value 512
        /// </summary>
        Count = 0x200
    }
}
