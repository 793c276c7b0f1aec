using System;
using System.Drawing;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Extras
{
    /// <summary>
    /// Data holder for online status of an icon.
    /// </summary>
    public class IconInfo
    {
        #region Fields

        /// <summary>
        /// Requested URL; ResponseUrl keeps the address that actually answered, which can differ.
        /// </summary>
        private readonly string _iconURL;

        private readonly string _responseURL;

        #endregion Fields

        #region Constructor/Destructor

        public IconInfo(string iconUrl, string responseUrl)
        {
            _iconURL = iconUrl;
            _responseURL = responseUrl;
        }

        #endregion Constructor/Destructor

        #region Public properties

        /// <summary>
        /// Gets the icon URL.
        /// </summary>
        public string IconUrl
        {
            get { return _iconURL; }
        }

        /// <summary>
        /// Gets the response URL.
        /// </summary>
        public string ResponseUrl
        {
            get { return _responseURL; }
        }

        /// <summary>
        /// Gets or sets the icon load time.
        /// </summary>
        public int? IconLoadTime
        {
            // Stays null until a download completes.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the date of the last check.
        /// </summary>
        public DateTime DateLastCheck
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the icon image data.
        /// </summary>
        public byte[] Image
        {
            // Null when no usable icon was obtained, which the download result records as an Error
            // state.
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the icon state.
        /// </summary>
        public Linker.Storage.Contract.Constant.IconOnlineState IconStatus
        {
            get; 
            set;
        }

        #endregion Public properties
    }
}
