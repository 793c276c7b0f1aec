/*
 * Wraps the shared NameHelper cleaners for tag names. The Edit variant can keep a trailing space;
 * the other trims the result fully.
 */
namespace Linker.Storage.Contract.Common
{
    public static class TagHelper
    {
        public static string CleanTagNameEdit(string nameClean)
        {
            return NameHelper.CleanNameNameEdit(nameClean);
        }
        public static string CleanTagName(string nameClean)
        {
            return NameHelper.CleanNameName(nameClean);
        }
    }
}
