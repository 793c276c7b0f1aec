/*
 * Lists three browsers with the fixed integer values 0, 1 and 2.
 */
namespace Linker.Storage.Chrome.Contract.Constants
{
    public enum BrowserClass
    {
        Chrome = 0,
        Brave = 1,
        Edge = 2
    }
}
