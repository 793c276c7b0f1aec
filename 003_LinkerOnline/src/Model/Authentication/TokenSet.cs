/*
 * Pair of identity and refresh token strings, either of which may be empty.
 */
namespace Linker.Online.Model.Authentication
{
    public class TokenSet
    {
        public string Identity { get; set; }
        public string Refresh { get; set; }
    }
}
