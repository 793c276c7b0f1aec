/*
 * String keys naming two setting groups, GENERAL and AUTOFILE, exposed as read-only static fields.
 */
namespace Linker.Storage.Contract.Constant
{
    public class SettingType
    {
        public static readonly string General = "GENERAL";
        public static readonly string AutoFile = "AUTOFILE";
        public SettingType()
        {
        }
    }
}
