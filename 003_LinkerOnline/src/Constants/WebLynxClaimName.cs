/*
 * Claim type names under which the bucket ID and bucket name are stored.
 */
namespace Linker.Online.Constants
{
    public class WebLynxClaimName
    {
        public const string BucketId = "BucketId";
        public const string BucketName = "BucketName";
    }
}
