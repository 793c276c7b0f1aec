using System;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared
{
    /// <summary>
    /// The common part of every fetch result: the response it belongs to and the two steps the
    /// fetch manager calls, OnFetchInitialise before the body is read and OnFetchComplete after
    /// </summary>
    public abstract class ResultBase : IResultBase, IDisposable
    {
        #region Fields

        private readonly IResourceReader _resourceReader;

        #endregion

        #region Constructors

        protected ResultBase(IResourceReader resourceReader)
        {
            _resourceReader = resourceReader;
        }

        #endregion

        #region Properties

        public string URL
        {
            get { return _resourceReader.URL; }
        }

        public string ResponseURL
        {
            get { return _resourceReader.ResponseURL; }
        }

        public MIMEType ContentType
        {
            get { return _resourceReader.ContentType; }
        }

        /// <summary>
        /// Milliseconds from the request to the end of the body
        /// </summary>
        public int? Duration
        {
            get { return _resourceReader.Duration; }
        }

        #endregion

        #region Steps

        /// <summary>
        /// Called before the body is read
        /// </summary>
        protected virtual void OnFetchInitialise()
        {
        }

        /// <summary>
        /// Called once the body is read, or at once for an error
        /// </summary>
        protected virtual void OnFetchComplete()
        {
        }

        internal void FetchInitialise()
        {
            OnFetchInitialise();
        }

        internal void FetchComplete()
        {
            OnFetchComplete();
        }

        #endregion

        #region IDisposable

        public virtual void Dispose()
        {
        }

        #endregion
    }
}
