/*
 * Update payload for a user, carrying only a new password.
 */
namespace Linker.Online.Model.Shared.User
{
    public class LynxUserUpdate
    {
        public string Password { get; set; }
    }
}
