namespace WelmeLio.Core.IO
{
    /// <summary>
    /// Facts about local file paths.
    /// </summary>
    public static class LocalPath
    {
        /// <summary>
        /// The characters that separate folders in a path, both the Windows and the Unix one.
        /// </summary>
        public static readonly char[] DirSeps = { '\\', '/' };
    }
}
