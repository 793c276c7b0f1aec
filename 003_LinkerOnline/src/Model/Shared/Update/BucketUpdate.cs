/*
 * Update payload for a bucket, carrying only its new name.
 */
namespace Linker.Online.Model.Shared.Update
{
    public class BucketUpdate
    {
        public string Name { get; set; }
    }
}
