/*
 * Carries what an edit-link window needs: the document, a storage Location built from a location
 * string, the link being edited when a URL is given, and an optional callback. A blank URL leaves
 * Link null, and IsNew reads that as a new link. After editing, HasLinkURLChanged compares site
 * and page IDs, UpdateLinkURL replaces the link, and NotifyLinkChanged passes the changed link IDs
 * to the callback.
 */
using Linker.Engine.Document;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;

namespace Linker.WPFGUI.WindowViewModel.EditLink.Params
{
	public class EditLinkParams
	{
		private readonly LinkerDocument _linkerDocument;
		private readonly Location _locationEdit;
		private LinkURL _linkUrl;
		private readonly System.Action<ILinkID[]> _actionUpdateCallback;


		public EditLinkParams(LinkerDocument linkerDocument, string strLocation) :
			this(linkerDocument, strLocation, null, null)
		{
		}

		public EditLinkParams(LinkerDocument linkerDocument, string strLocation, 
			System.Action<ILinkID[]> actionUpdateCallback) :
			this(linkerDocument, strLocation, null, actionUpdateCallback)
		{
		}

		public EditLinkParams(LinkerDocument linkerDocument, string strLocation, string strURL, 
			System.Action<ILinkID[]> actionUpdateCallback)
		{
			_linkerDocument = linkerDocument;
			_actionUpdateCallback = actionUpdateCallback;
			// Needs a non-null document, because its LinkerStorage is read here.
			_locationEdit = new Location(_linkerDocument.LinkerStorage, strLocation, false);

			if (!string.IsNullOrWhiteSpace(strURL))
			{
				_linkUrl = LinkURL.TryParse(strURL);
			}
		}

		public LinkerDocument Document
		{
			get { return _linkerDocument; }
		}

		public Location Location
		{
			get { return _locationEdit; }
		}

		public LinkURL Link
		{
			get { return _linkUrl; }
		}

		public string LinkLocation
		{
			get
			{
				if (_linkUrl != null)
				{
					return _linkUrl.URL;
				}

				return string.Empty;
			}
		}

		public bool IsNew()
		{
			return (_linkUrl == null);
		}

		/// <summary>
		/// A null edit counts as unchanged and a missing link as changed; otherwise the link has
		/// changed only when its site or page ID differs.
		/// </summary>
		public bool HasLinkURLChanged(LinkEdit linkEdit)
		{
			if (linkEdit == null)
			{
				return false;
			}

			if (_linkUrl == null)
			{
				return true;
			}

			if ((_linkUrl.SiteID != linkEdit.Site.ID) || (_linkUrl.PageID != linkEdit.Page.ID))
			{
				return true;
			}

			return false;
		}

		public void UpdateLinkURL(LinkEdit linkEdit)
		{
			_linkUrl = new LinkURL(linkEdit);

		}

		public void NotifyLinkChanged(ILinkID[] linkIDs)
		{
			// With no callback, changes go unreported.
			if (_actionUpdateCallback != null)
			{
				_actionUpdateCallback.Invoke(linkIDs);
			}
		}
	}
}
