namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// A zone: the messages and the objects its parts share
    /// </summary>
    public abstract class ZoneBase
    {
        #region Fields

        private readonly MessageMediator _mmMediator = new MessageMediator();
        private readonly ModelRegistery _mrRegistery = new ModelRegistery();

        #endregion

        #region Properties

        /// <summary>
        /// Passes messages between the zone's parts
        /// </summary>
        public MessageMediator Mediator
        {
            get { return _mmMediator; }
        }

        /// <summary>
        /// The objects the zone's parts find each other by
        /// </summary>
        public ModelRegistery Registery
        {
            get { return _mrRegistery; }
        }

        #endregion
    }
}
