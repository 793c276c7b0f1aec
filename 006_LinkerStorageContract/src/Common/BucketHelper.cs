/*
 * Wraps the shared NameHelper cleaners for bucket names. The Edit variant can keep a trailing
 * space; the other trims the result fully.
 */
namespace Linker.Storage.Contract.Common
{
    public static class BucketHelper
    {
        public static string CleanBucketNameEdit(string nameClean)
        {
            return NameHelper.CleanNameNameEdit(nameClean);
        }
        public static string CleanBucketName(string nameClean)
        {
            return NameHelper.CleanNameName(nameClean);
        }
    }
}
