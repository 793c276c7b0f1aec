/*
 * Supplies the group key for link list items, based on the grouping mode chosen at construction:
 * page status, rating or site name.
 */
using System.ComponentModel;
using Linker.WPFGUI.Interfaces;
using Linker.Storage.Contract.Constant;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView;


namespace Linker.WPFGUI.Model.Grouping
{
	public class LinkGroupDescription : GroupDescription
	{
		private LinkViewGroup _linkViewGroup;

		public LinkGroupDescription(LinkViewGroup linkViewGroup)
		{
			this._linkViewGroup = linkViewGroup;
		}

		public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
		{
			LinkViewIcon linkView = item as LinkViewIcon;
			if (linkView != null)
			{
				switch (this._linkViewGroup)
				{
					// Links that have no status yet fall into the Unknown group rather than a null
					// group.
					case LinkViewGroup.Status: return linkView.Link.PageStatus.GetValueOrDefault(OnlineState.Unknown);
					case LinkViewGroup.Rating: return linkView.Link.Rating;
					case LinkViewGroup.Site: return linkView.Link.SiteName;
				}
			}

			// Items that are not a LinkViewIcon, and any mode not handled above, are grouped under
			// the item itself.
			return item;
		}
	}
}
