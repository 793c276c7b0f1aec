/*
 * Carries, for each queued fetch, which kind of result to build and the MIME type map to build it
 * with. AquisitionResultFactory reads the kind to choose a result class, and the link result hands
 * the map to its extractor.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEBEngine.Interfaces;

namespace Linker.Engine.AsyncOperation.OnlineAquisition.Extras
{
    public class AquisitionParams
    {
        /// <summary>
        /// Each value selects one result class in AquisitionResultFactory.
        /// </summary>
        public enum Type
        {
            Page,
            PageDisplay,
            Image,
            Analysis,
            Links
        }

        private readonly Type _analysisType;
        private readonly MIMETypeFileMap _mimeTypeFileMap;

        /// <summary>
        /// Internal, so only this assembly creates instances; both values are fixed after
        /// construction.
        /// </summary>
        internal AquisitionParams (Type analysisType, MIMETypeFileMap mimeTypeFileMap)
        {
            _analysisType = analysisType;
            _mimeTypeFileMap = mimeTypeFileMap;
        }
        
        public Type AnalysisType
        {
            get { return _analysisType; }
        }

        public MIMETypeFileMap MIMETypes
        {
            get { return _mimeTypeFileMap; }
        }
    }
}
