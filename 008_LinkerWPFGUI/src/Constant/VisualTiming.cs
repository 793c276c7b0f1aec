namespace Linker.WPFGUI.Constant
{
    /// <summary>
    /// In a centralized location we have all our visual timing.
    /// We give the user time to see visual changes that don't get shown in the UI.
    /// For example when a task completes we give a certain amount of time before it is removed from the UI.
    /// </summary>
    public static class VisualTiming
    {
        /// <summary>
        /// Delays in milliseconds; for example a finished task stays listed for 1000 ms and a
        /// message for 2000 ms.
        /// </summary>
        public const int TIME_SHOW_TASKS = 350;
        public const int TIME_KEEP_TASKS = 1000;
        public const int TIME_KEEP_MESSAGES = 2000;
    }
}
