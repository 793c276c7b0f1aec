/*
 * Carries the state an online bucket view needs: the LinkerDocument fixed at construction, plus an
 * authentication endpoint, user name, token set and bucket ID that are assigned afterwards. The
 * two strings start empty, and the token and bucket ID stay null until set.
 */
using Linker.Engine.Document;
using Linker.Online.Model.Authentication;

using System;

namespace Linker.WPFGUI.WindowViewModel.OnlineBucket.Params
{
    public class OnlineBucketParams
    {
        //Constructor
        public OnlineBucketParams(LinkerDocument linkerDocument)
        {
            _linkerDocument = linkerDocument;
        }

        public LinkerDocument Document
        {
            get { return _linkerDocument; }
        }

        public String AuthenticationEndPoint
        {
            get { return _authenticationEndPoint; }
            set { _authenticationEndPoint = value; }
        }

        public String UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public TokenSet Token
        {
            get { return _tokenSet; }
            set { _tokenSet = value; }
        }

        public Guid? BucketID
        {
            get { return _strBucketID; }
            set { _strBucketID = value; }
        }

        //Attribute
        private readonly LinkerDocument _linkerDocument;
        private TokenSet _tokenSet;
        private Guid? _strBucketID;
        private String _authenticationEndPoint = String.Empty;
        private String _userName = String.Empty;

    }
}
