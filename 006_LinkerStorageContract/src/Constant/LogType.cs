/*
 * Log entry kinds. LifeTime is 0 and Automatic is 1, while User_Click starts a block numbered up
 * from 1000, so Change is 1010.
 */
namespace Linker.Storage.Contract.Constant
{
    public enum LogType
    {
        LifeTime,
        Automatic = 1,
        User_Click = 1000,
        Comment,
        LinkClicked,
        Default,
        Delete,
        Information,
        Created,
        Updated,
        Edit,
        Added,
        Change
    }
}
