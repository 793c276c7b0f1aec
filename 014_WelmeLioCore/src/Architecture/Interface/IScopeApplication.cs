using System;

namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>
    /// A service that follows the application's life: it is told when the application
    /// initialises, starts and closes.
    /// </summary>
    public interface IScopeApplication
    {
        /// <summary>
        /// Called once while the application initialises, before it starts.
        /// </summary>
        void InitialiseApplication();

        /// <summary>
        /// Called once the application has started.
        /// </summary>
        void StartApplication();

        /// <summary>
        /// Called when the application closes; the error that closed it, or null.
        /// </summary>
        void CloseApplication(Exception expError);
    }
}
