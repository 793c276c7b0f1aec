namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// A zone within another (a window within the application), with its own messages and objects
    /// </summary>
    public class ZoneArea : ZoneBase
    {
        #region Fields

        private ZoneBase _zbParent;

        #endregion

        #region Constructors

        /// <summary>
        /// A zone within zbParent
        /// </summary>
        public ZoneArea(ZoneBase zbParent)
        {
            _zbParent = zbParent;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The zone this one lies in (a window's zone is set inside its owner's)
        /// </summary>
        public ZoneBase Parent
        {
            get { return _zbParent; }
            set { _zbParent = value; }
        }

        #endregion

        #region Protected

        /// <summary>
        /// The zone this one lies in
        /// </summary>
        protected override ZoneBase ParentZone
        {
            get { return _zbParent; }
        }

        #endregion
    }
}
