/*
 * Kind of claimant, stored as Int16 to match its two-byte serialized field.
 */
using System;

namespace WelmeLio.Core.Identity.Client.Constant
{
    public enum ClaimType : Int16
    {
        User        = 0,
        Application = 1
    }
}
