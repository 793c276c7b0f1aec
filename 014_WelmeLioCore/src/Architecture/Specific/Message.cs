namespace WelmeLio.Core.Architecture.Specific
{
    /// <summary>
    /// The parameter of a background job that needs none
    /// </summary>
    public class Message
    {
    }
}
