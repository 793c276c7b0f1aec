namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// The application zone: the services the parts of the program share
    /// </summary>
    public class ZoneApplication : ZoneBase
    {
        #region Fields

        private static readonly ZoneApplication _zaCurrent = new ZoneApplication();

        private readonly ServiceRegistry _srServices = new ServiceRegistry();

        #endregion

        #region Properties

        /// <summary>
        /// The zone of this application
        /// </summary>
        public static ZoneApplication Current
        {
            get { return _zaCurrent; }
        }

        /// <summary>
        /// The services registered in the zone
        /// </summary>
        public ServiceRegistry Services
        {
            get { return _srServices; }
        }

        #endregion
    }
}
