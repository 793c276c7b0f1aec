/*
 * Chooses the result object for each fetch outcome by the runtime type of the parameter object.
 * Page parameters yield page analysis or page error results. Icon parameters yield an icon
 * download or an icon error. Any other parameter gets null for a successful fetch and a plain
 * ResultError on failure. Detection always yields a plain ResultDetect.
 */
using System;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using Linker.Engine.AsyncOperation.OnlineCheck.Result;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Factory
{
    public class LinkCheckResultFactory : IResultFactory
    {
        #region IResultFactory Implemetation

        /// <summary>
        /// The page check comes first. Null is returned when the parameter matches neither type, or
        /// when icon content is neither image nor binary, so such an icon fetch gets no download
        /// result.
        /// </summary>
        public ResultFetch CreateFetchResult(IResourceReader resourceReader, object objParam)
        {
            var pageParams = objParam as PageInfoParams;
            if (pageParams != null)
            {
                return new ResultPageAnalysis(resourceReader, pageParams);
            }

            var iconParams = objParam as IconInfoParams;
            if (iconParams != null)
            {
                if (resourceReader.ContentType.IsImage() || resourceReader.ContentType.IsBinary())
                {
                    return new ResultIconDownload(resourceReader, iconParams);
                }
            }

            return null;
        }

        /// <summary>
        /// The parameter object plays no part in detection.
        /// </summary>
        public ResultDetect CreateDetectResult(IResourceReader resourceReader, object objParam)
        {
            return new ResultDetect(resourceReader);
        }

        public ResultError CreateErrorResult(IResourceReader resourceReader, Exception expError, ResponseStatus responseStatus, object objParam)
        {
            var pageParams = objParam as PageInfoParams;
            if (pageParams != null)
            {
                return new ResultPageError(resourceReader, expError, responseStatus, pageParams);
            }

            var iconParams = objParam as IconInfoParams;
            if (iconParams != null)
            {
                return new ResultIconError(resourceReader, expError, responseStatus, iconParams);
            }

            return new ResultError(resourceReader, expError, responseStatus);
        }

        #endregion IResultFactory Implemetation        
    }
}
