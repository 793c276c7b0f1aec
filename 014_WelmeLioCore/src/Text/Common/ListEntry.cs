namespace WelmeLio.Core.Text.Common
{
    /// <summary>
    /// One value of a list to choose from, with the text shown for it
    /// </summary>
    public class ListEntry<T>
    {
        #region Fields

        private readonly T _tValue;
        private readonly string _strText;

        #endregion

        #region Constructors

        /// <summary>
        /// An entry showing strText for tValue
        /// </summary>
        public ListEntry(T tValue, string strText)
        {
            _tValue = tValue;
            _strText = strText;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The value chosen
        /// </summary>
        public T Value
        {
            get { return _tValue; }
        }

        /// <summary>
        /// The text shown
        /// </summary>
        public string Text
        {
            get { return _strText; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The text shown
        /// </summary>
        public override string ToString()
        {
            return _strText;
        }

        #endregion
    }
}
