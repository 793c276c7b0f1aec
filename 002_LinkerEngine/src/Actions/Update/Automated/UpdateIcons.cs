/*
 * Holds the input and result types for an icon update; the result always asks for the link list
 * and link view to refresh.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.Automated
{
    class UpdateIconParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public IconInfo Icon { get; set; }
    }

    public class UpdateIconResult : Interfaces.IRefreshResultLink
    {
        /// <summary>
        /// Fixed flags: an icon change affects only how links are shown, not folders or tags.
        /// </summary>
        public Constant.DisplayElements Elements => Constant.DisplayElements.LinkList | Constant.DisplayElements.LinkView;
        public ILinkID[] LinkUrls { get; set; }
    }
}
