using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Constant;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Common;
using Linker.Engine.Exchange.Export.Common;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Source;
using Linker.Engine.Exchange.Export.Target;
using Linker.Engine.Exchange.Export.TargetEx;
using Linker.Engine.Exchange.Import;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Model.Parameter;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Extention;
using WelmeLio.Core.Data.Model;
using WelmeLio.Core.IO.File.Path;
using WelmeLio.Core.Text.Pattern.Matcher;

namespace Linker.Engine.Actions.Exchange.Import.Interactive
{
    /// <summary>
    /// Source is read as a file system location; DestFolder and DestTags name where imported links
    /// go.
    /// </summary>
    class ImportFileSystemParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string Source { get; set; }
        public string DestFolder { get; set; }
        public string DestTags { get; set; }
    }

    /// <summary>
    /// Result of a file system import; as with a direct import, Elements asks only for the display
    /// to refresh.
    /// </summary>
    public class ImportFileSystemResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }

        public DisplayElements Elements
        {
            get
            {
                return DisplayElements.Display;
            }
        }
    }
}
