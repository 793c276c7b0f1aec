/*
 * ValidateSignature result: signature valid and current, valid but expired, or bad.
 */
namespace WelmeLio.Core.Identity.Client.Constant
{
    public enum IdentityVerificationStatus
    {
        Success,
        Expired,
        Invalid
    }
}
