/*
 * Tells whether a file header names a data file to open.
 */
namespace WelmeLio.Shared.Core.ExtensionsContainer
{
    public static class FileHeaderExtensions
    {
        public static bool CanOpen(this global::WelmeLio.Core.IO.SyncStore.ModelFile.FileHeader fileHeader)
        {
            // A null header or empty name gives false.
            if (string.IsNullOrEmpty(fileHeader?.DataFileName))
            {
                return false;
            }

            return true;
        }
    }
}
