/*
 * Wraps the shared NameHelper cleaners for auto-filer names. The Edit variant can keep a trailing
 * space; the other trims the result fully.
 */
namespace Linker.Storage.Contract.Common
{
    public static class AutoFileHelper
    {
        public static string CleanAutoFilerNameEdit(string nameClean)
        {
            return NameHelper.CleanNameNameEdit(nameClean);
        }
        public static string CleanAutoFilerName(string nameClean)
        {
            return NameHelper.CleanNameName(nameClean);
        }
    }
}
