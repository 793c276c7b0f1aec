/*
 * Email and password pair used to identify a user.
 */
namespace Linker.Online.Model.Shared.User
{
    public class LynxUserIdentification
    {
        public string Email { get; set; }

        public string Password { get; set; }
    }
}
