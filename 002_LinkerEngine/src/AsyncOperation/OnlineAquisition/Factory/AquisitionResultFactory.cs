/*
 * Turns a fetched response into the result object for its fetch kind. CreateFetchResult pairs the
 * AquisitionParams kind with the response content type. Image needs an image content type, every
 * other kind needs HTML, and any mismatch yields null. Detect and error results are built the same
 * way for every kind, and the parameter object is ignored for them.
 */
using Linker.Engine.AsyncOperation.OnlineAquisition.Extras;
using Linker.Engine.AsyncOperation.OnlineAquisition.Result;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace Linker.Engine.AsyncOperation.OnlineAquisition.Factory
{
    public class AquisitionResultFactory : IResultFactory
    {
        /// <summary>
        /// Returns null when objParam is not an AquisitionParams, including when it is null, or
        /// when the content type does not fit the requested kind. For example, an Image fetch that
        /// receives an HTML page leaves its case through the break and reaches the final return
        /// null.
        /// </summary>
        public ResultFetch CreateFetchResult(IResourceReader resourceReader, object objParam)
        {
            AquisitionParams aquisitionParams = objParam as AquisitionParams;
            if (aquisitionParams != null)
            {
                switch (aquisitionParams.AnalysisType)
                {
                    case AquisitionParams.Type.Page:
                        {
                            if (resourceReader.ContentType.IsHTML())
                            {
                                // Plain Page fetches use the library's ResultFetchTextBuffer and,
                                // unlike the other kinds, pass no AquisitionParams on.
                                return new ResultFetchTextBuffer(resourceReader);
                            }
                            break;
                        }
                    case AquisitionParams.Type.PageDisplay:
                        {
                            if (resourceReader.ContentType.IsHTML())
                            {
                                return new ResultDisplayPageAquired(resourceReader, aquisitionParams);
                            }
                            break;
                        }
                    case AquisitionParams.Type.Image:
                        {
                            // This is the only case that tests IsImage; all four other kinds
                            // require IsHTML.
                            if (resourceReader.ContentType.IsImage())
                            {
                                return new ResultImageAquired(resourceReader, aquisitionParams);
                            }
                            break;
                        }
                    case AquisitionParams.Type.Analysis:
                        {
                            if (resourceReader.ContentType.IsHTML())
                            {
                                return new ResultAnalysisAquired(resourceReader, aquisitionParams);
                            }
                            break;
                        }
                    case AquisitionParams.Type.Links:
                        {
                            if (resourceReader.ContentType.IsHTML())
                            {
                                return new ResultLinksAquired(resourceReader, aquisitionParams);
                            }
                            break;
                        }
                }
            }
            return null;
        }

        public ResultDetect CreateDetectResult(IResourceReader resourceReader, object objParam)
        {
            return new ResultDetect(resourceReader);
        }

        public ResultError CreateErrorResult(IResourceReader resourceReader, System.Exception expError, WelmeLio.Core.WEB.Extensions.ResponseStatus responseStatus, object objParam)
        {
            return new ResultError(resourceReader, expError, responseStatus);
        }
    }
}
