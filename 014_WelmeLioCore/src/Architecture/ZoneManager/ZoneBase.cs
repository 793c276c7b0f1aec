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

        #region Methods

        /// <summary>
        /// Hands the message to this zone's handlers and, while none deals with it, to the zones
        /// this one lies in; true when one did
        /// </summary>
        public bool SendOneBubble<T>(object sender, T message)
        {
            if (_mmMediator.SendOne(sender, message))
                return true;
            ZoneBase zbParent = ParentZone;
            return zbParent != null && zbParent.SendOneBubble(sender, message);
        }

        /// <summary>
        /// Hands the message to every handler of this zone and of the zones this one lies in; true
        /// when any dealt with it
        /// </summary>
        public bool SendAllBubble<T>(object sender, T message)
        {
            bool bHandled = _mmMediator.SendAll(sender, message);
            ZoneBase zbParent = ParentZone;
            if (zbParent != null)
                bHandled |= zbParent.SendAllBubble(sender, message);
            return bHandled;
        }

        #endregion

        #region Protected

        /// <summary>
        /// The zone this one lies in; null for the outermost
        /// </summary>
        protected virtual ZoneBase ParentZone
        {
            get { return null; }
        }

        #endregion
    }
}
