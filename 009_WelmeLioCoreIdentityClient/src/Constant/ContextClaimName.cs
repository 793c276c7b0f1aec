/*
 * Claim names whose values IdentityContext reads to expose the resource and claimant IDs and
 * codes.
 */
namespace WelmeLio.Core.Identity.Client.Constant
{
    public class ContextClaimName
    {
        public const string ResourceId = "ResourceId";
        public const string ResourceCode = "ResourceCode";

        public const string ClaimantId = "ClaimantId";
        public const string ClaimantCode = "ClaimantCode";
        public const string ClaimantName = "ClaimantName";
    }
}
