namespace WelmeLio.Core.Architecture.Specific
{
    /// <summary>
    /// The result of a background job that gives none
    /// </summary>
    public class Reply
    {
    }
}
