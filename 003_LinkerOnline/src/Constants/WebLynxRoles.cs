/*
 * Role strings granting owner, update or view access, all in upper case.
 */
namespace Linker.Online.Constants
{
    public class WebLynxRoles
    {
        public const string Owner = "OWNER";
        public const string Update = "UPDATE";
        public const string View = "VIEW";
    }
}
