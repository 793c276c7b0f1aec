/*
 * Implemented by anything that can report whether its lifetime has ended.
 */
using System;

namespace WelmeLio.Core.Identity.Client.Interface
{
    public interface ILimitedLifeSpan
    {
        Boolean HasExpired();
    }
}
