// Part of the stand-in for the online service (see Program.cs): a user account kept in memory.
using System;

namespace Linker.OnlineService
{
    /// <summary>
    /// A registered user, known by e-mail address.
    /// </summary>
    public class UserAccount
    {
        public Guid ID { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
