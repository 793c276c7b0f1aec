namespace Linker.Engine.AsyncOperation.OnlineCheck.Constant
{
    /// <summary>
    /// Online check period
    /// </summary>
    public enum CheckPeriod
    {
        /// <summary>
        /// Always
        /// </summary>
        Always,

        /// <summary>
        /// Between Dates
        /// </summary>
        BetweenTimes
    }
}
