using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// Base of the description of a product, given by each program
    /// </summary>
    public abstract class AppProductService : IAppProductService
    {
        /// <summary>
        /// How to start the application
        /// </summary>
        public abstract StartupType StartupMode { get; }

        /// <summary>
        /// True when the product may run from a removable drive; none does unless it says so
        /// </summary>
        public virtual bool AllowPortable
        {
            get { return false; }
        }

        /// <summary>
        /// The code of the product, as it is known in the license subsystem
        /// </summary>
        public abstract string ProductCode { get; }

        /// <summary>
        /// Roles in the license subsystem, comma separated, that are required to run the product
        /// </summary>
        public abstract string LicenseRolesRequired { get; }

        /// <summary>
        /// Get the main about text
        /// </summary>
        public abstract string GetAboutText();
    }
}
