using Linker.Engine.Document;
using Linker.Online.Model.Authentication;

namespace Linker.WPFGUI.WindowViewModel.OnlineLogin.Params
{
    /// <summary>
    /// Carries the document, endpoint, user name and tokens into the login window, and carries the
    /// results back out.
    /// </summary>
    public class OnlineLoginParams
    {
        private readonly LinkerDocument _linkerDocument;
        private TokenSet _tokenSet;
        /// <summary>
        /// The endpoint and user name start empty rather than null. The token starts null.
        /// </summary>
        private string _authenticationEndPoint = string.Empty;
        private string _userName = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="linkerDocument"></param>
        public OnlineLoginParams(LinkerDocument linkerDocument)
        {
            // The document is used by the login window to create its sync instance.
            _linkerDocument = linkerDocument;
        }

        /// <summary>
        /// Gets the linker document
        /// </summary>
        public LinkerDocument Document { get { return _linkerDocument; } }

        /// <summary>
        /// Gets or sets the authentication end point
        /// </summary>
        public string AuthenticationEndPoint { get { return _authenticationEndPoint; } set { _authenticationEndPoint = value; } }

        /// <summary>
        /// Gets or sets the user name (claim)
        /// </summary>
        public string UserName { get { return _userName; } set { _userName = value; } }

        /// <summary>
        /// Gets or sets the authentication token
        /// </summary>
        public TokenSet Token { get { return _tokenSet; } set { _tokenSet = value; } }
    }
}
