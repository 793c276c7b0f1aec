namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// A zone within another (a window within the application), with its own messages and objects
    /// </summary>
    public class ZoneArea : ZoneBase
    {
        #region Fields

        private readonly ZoneBase _zbParent;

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
        /// The zone this one lies in
        /// </summary>
        public ZoneBase Parent
        {
            get { return _zbParent; }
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
