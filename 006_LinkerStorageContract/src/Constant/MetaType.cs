namespace Linker.Storage.Contract.Constant
{
    /// <summary>
    /// Kinds of web pages
    /// </summary>
    public enum MetaType
    {
        /// <summary>
        /// Fact is value 0, so an unassigned MetaType reads as Fact.
        /// </summary>
        Fact,
        Link
    }
}
