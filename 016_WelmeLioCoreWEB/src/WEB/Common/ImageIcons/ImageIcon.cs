using System.Collections.Generic;
using System.Drawing;

namespace WelmeLio.Core.WEB.Common.ImageIcons
{
    /// <summary>
    /// An icon a page names in a link tag, with the sizes it declares (none when it declares no
    /// size, "any" for a scalable icon)
    /// </summary>
    public class ImageIcon
    {
        #region Fields

        private readonly string _strLocation;
        private readonly List<Size> _lstSizes = new List<Size>();

        #endregion

        #region Constructors

        public ImageIcon(string strLocation)
        {
            _strLocation = strLocation;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The address of the icon as written in the page
        /// </summary>
        public string Location
        {
            get { return _strLocation; }
        }

        /// <summary>
        /// The declared sizes
        /// </summary>
        public List<Size> Sizes
        {
            get { return _lstSizes; }
        }

        /// <summary>
        /// True for sizes="any" (a vector icon)
        /// </summary>
        public bool Scalable { get; set; }

        #endregion
    }
}
