namespace WelmeLio.Core.Extensions
{
    /// <summary>
    /// Combining hash codes, e.g. 17.Hash(a).Hash(b).
    /// </summary>
    public static class HashExtensions
    {
        /// <summary>
        /// The seed combined with the value's hash code (0 for null).
        /// </summary>
        public static int Hash<T>(this int intSeed, T value)
        {
            unchecked
            {
                return intSeed * 31 + (value == null ? 0 : value.GetHashCode());
            }
        }
    }
}
