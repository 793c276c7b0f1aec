/*
 * Result of an online page check, naming the updated links and asking for the link list, link view
 * and link content displays to refresh.
 */
using Linker.Engine.Constant;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Interface.Common;

namespace Linker.Engine.Actions.Update.Automated
{
    public class UpdateLinkResult : IRefreshResultLink
    {
        #region Properties

        public DisplayElements Elements =>
            DisplayElements.LinkList |
            DisplayElements.LinkView |
            DisplayElements.LinkContent;

        public ILinkID[] LinkUrls { get; set; }

        #endregion
    }
}
