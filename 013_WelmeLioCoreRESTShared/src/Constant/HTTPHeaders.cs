/*
 * Defines the name of the HTTP header that carries a security token.
 */
namespace WelmeLio.Core.REST.Shared.Constant
{
    public static class HTTPHeaders
    {
        public const string SECURITY_TOKEN = "Security-Token";
    }
}
