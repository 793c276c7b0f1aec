/*
 * Public read-only view of an identity: resource and claimant IDs and codes, claim type, expiry,
 * guest and expiry tests, claims, and roles.
 */
using System;
using WelmeLio.Core.Identity.Client.Constant;

namespace WelmeLio.Core.Identity.Client.Interface
{
    public interface IIdentityContext
    {
        Guid ResourceID { get; }

        String ResourceCode { get; }

        Guid ClaimantID { get; }

        String ClaimantCode { get; }

        ClaimType ClaimType { get; }

        DateTimeOffset ExpirationTime { get; }

        Boolean IsGuest();

        Boolean HasExpired();

        IClaimCollectionReaonly Claims { get; }

        IRoleCollectionReadonly Roles { get; }
    }
}
