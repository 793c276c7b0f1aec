/*
 * Builds identity tokens by hand in a binary layout, Base64-encoded, and checks what DeTokenize
 * reads back from them: claims, roles and expiry. An old token with the guest role counts as
 * expired, while an equally old owner token does not.
 */
using System;
using System.IO;
using WelmeLio.Core.Identity.Client.Constant;
using WelmeLio.Core.Identity.Client.Extensions;
using WelmeLio.Core.Identity.Client.Interface;
using Xunit;

namespace Linker.Tests.Identity
{
    public class IdentityTokenTests
    {
        private static string MakeToken(DateTimeOffset stamp, int timeoutMinutes, params string[] roles)
        {
            using MemoryStream ms = new();
            using (BinaryWriter bw = new(ms))
            {
                // The count 2 comes before two name/value claim pairs. BinaryWriter prefixes each
                // string with its length, so every field must be written in exactly this order.
                bw.Write(2);
                bw.Write(ContextClaimName.ClaimantCode); bw.Write("ann@example.org");
                bw.Write(ContextClaimName.ClaimantId); bw.Write("6f1c0f9e-5d2b-4a59-9c55-2a4cf7a0b111");
                bw.Write(roles.Length);
                foreach (string role in roles) bw.Write(role);
                // Issue time is written as ticks plus a whole-hour offset. Expiry is this time
                // plus timeoutMinutes, as the first test checks.
                bw.Write(stamp.Ticks);
                bw.Write((short)stamp.Offset.TotalHours);
                bw.Write((short)ClaimType.User);
                bw.Write(timeoutMinutes);
                bw.Write("c2lnbmF0dXJl");
            }
            return Convert.ToBase64String(ms.ToArray());
        }

        [Fact]
        public void TokenGivesBackClaimsRolesAndExpiry()
        {
            DateTimeOffset stamp = new(2026, 1, 2, 3, 4, 5, TimeSpan.Zero);
            IIdentityContext identity = MakeToken(stamp, 30, "OWNER", "VIEW").DeTokenize();

            Assert.Equal("ann@example.org", identity.ClaimantCode);
            Assert.Equal(Guid.Parse("6f1c0f9e-5d2b-4a59-9c55-2a4cf7a0b111"), identity.ClaimantID);
            Assert.True(identity.Roles.Test("OWNER"));
            Assert.False(identity.Roles.Test("UPDATE"));
            Assert.Equal(stamp.AddMinutes(30), identity.ExpirationTime);
            Assert.False(identity.HasExpired());
            // An empty string gives null rather than throwing.
            Assert.Null("".DeTokenize());
        }

        [Fact]
        public void OnlyAGuestTokenExpires()
        {
            DateTimeOffset old = DateTimeOffset.UtcNow.AddDays(-2);

            // Both tokens are two days old with a 5-minute timeout, so both are past their expiry
            // time. Yet HasExpired is true only for the guest one.
            Assert.True(MakeToken(old, 5, SystemRoles.Guest).DeTokenize().HasExpired());
            Assert.False(MakeToken(old, 5, "OWNER").DeTokenize().HasExpired());
        }
    }
}
