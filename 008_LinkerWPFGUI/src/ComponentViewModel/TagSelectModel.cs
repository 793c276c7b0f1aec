/*
 * Drives a two-list tag picker: the tags chosen so far and the tags still available. Chosen names
 * live in the parameters' sorted collection, which an adaptor mirrors into the bindable
 * TagsSelected view. The available list is rebuilt from the parameters' tag collection, leaving
 * out any name already chosen. The add and delete commands move names between the two lists by
 * editing the sorted source and the available view, and they mark each moved entry as selected in
 * its new list.
 */
using Linker.Engine.Collections;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.DataBind;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using System;
using System.Linq;

namespace Linker.WPFGUI.ComponentViewModel
{
	public class TagSelectModel : NotificationObject
	{
		private TagSelectParams _tagSelectParams;
		private TagCollection _tagCollectionSource;

		private SyncableSorted<string> _sortedTagsSelected;
		private ObservableToBoundAdaptor<string, ItemSelect<string>> _viewsortedTagsAdaptor;
		private readonly BoundItemCollectionSelect<string, ItemEdit<string>> _viewTagsSelected;
		private readonly SelectTagsCollection _viewTagsAvailable;
		private string _strTagAdd = string.Empty;
		private RelayCommand _relayCmdAddTagDirect;
		private RelayCommand _relayCmdAddTag;
		private RelayCommand _relayCmdDeleteTag;

		public TagSelectModel()
		{
			// Entries are keyed by ordinal name, so names that differ only in case are separate
			// items, while the sort ignores case so such names sit next to each other.
			_viewTagsSelected = new BoundItemCollectionSelect<string, ItemEdit<string>>((name) => new ItemEdit<string>(name)
				, StringComparer.Ordinal);
			_viewTagsAvailable = new SelectTagsCollection();

			_viewTagsSelected.SortComparer = StringComparer.OrdinalIgnoreCase;
		}

		public TagSelectParams Parameters { 
			get { return _tagSelectParams; }
			set { if (!object.Equals(_tagSelectParams, value)) {
					// Order matters: the old adaptor is disposed before the new sources are
					// fetched, the available list is rebuilt against the new selection, and only
					// then does a fresh adaptor mirror the new selection into the view.
					_tagCollectionSource = null;
					if (_tagSelectParams != null && _viewsortedTagsAdaptor != null) {
						_viewsortedTagsAdaptor.Dispose();
						_viewsortedTagsAdaptor = null;
					}
					_tagSelectParams = value; 
					if (_tagSelectParams != null) {
						_tagCollectionSource = _tagSelectParams.FetchTags();
						_sortedTagsSelected = _tagSelectParams.TagsSelected;
					}

					Tags_Load();
					if (_tagSelectParams != null) {
						_viewsortedTagsAdaptor = new ObservableToBoundAdaptor<string, ItemSelect<string>>
							(_sortedTagsSelected, _viewTagsSelected, true);
					}

					RaisePropertyChanged("ShowNew");
					RaisePropertyChanged("TagsSelected");
					RaisePropertyChanged("TagsAvailable");
				}
			}
		}

		public bool ShowNew { 
			get { 
				if (_tagSelectParams == null)
					return false;
				return _tagSelectParams.AllowNew;}
		}

		public string TagAdd {
			get { return _strTagAdd; }
			set {
				value = TagHelper.CleanTagNameEdit(value);
				SetAndNotify(ref _strTagAdd, value, "TagAdd");
			}
		}

		public BoundItemCollectionSelect<string, ItemEdit<string>> TagsSelected {
			get { return _viewTagsSelected; }
		}

		public SelectTagsCollection TagsAvailable {
			get { return _viewTagsAvailable; }
		}

		public void RefreshSelected() {
			Tags_Load();
		}

		public RelayCommand CommandAddTagDirect {
			get { return _relayCmdAddTagDirect ?? (_relayCmdAddTagDirect = new RelayCommand(ActionAddTagDirect, ActionCanAddTagDirect)); }
		}

		public RelayCommand CommandAddTag {
			get { return _relayCmdAddTag ?? (_relayCmdAddTag = new RelayCommand(ActionAddTag, ActionCanAddTag)); }
		}

		public RelayCommand CommandDeleteTag {
			get { return _relayCmdDeleteTag ?? (_relayCmdDeleteTag = new RelayCommand(ActionDeleteTag, ActionCanDeleteTag)); }
		}

		private void ActionAddTagDirect(object objParams) {
			// The typed name gets the full clean before it is added; the view is indexed right
			// after the source changes, which relies on the adaptor having already mirrored the
			// new name.
			string strTagName = TagHelper.CleanTagName(_strTagAdd);
			_sortedTagsSelected.AddReplace(strTagName);
			_viewTagsSelected[strTagName].IsSelected = true;
		}

		private bool ActionCanAddTagDirect(object objParams) {
			return !string.IsNullOrWhiteSpace(_strTagAdd);
		}

		private void ActionAddTag(object objParams) {
			// ToList takes a snapshot because the loop removes each tag from the collection it is
			// enumerating.
			foreach (Tag tagWork in _viewTagsAvailable.GetSelectedItems().ToList())
			{
				_sortedTagsSelected.AddReplace(tagWork.Name);
				_viewTagsAvailable.Remove(tagWork);
				_viewTagsSelected[tagWork.Name].IsSelected = true;
			}
		}

		private bool ActionCanAddTag(object objParam) {
			if (_viewTagsAvailable == null)
				return false;
			return _viewTagsAvailable.SelectedCount > 0;
		}

		private void ActionDeleteTag(object objParams)
		{
			// Snapshot again, since removing a name from the sorted source is mirrored by the
			// adaptor into this selected view. A name goes back to the available list only if the
			// source tag collection still knows it, so names typed directly and never in that
			// collection simply disappear.
			foreach (string strTagName in _viewTagsSelected.GetSelectedItems().ToList())
			{
				_sortedTagsSelected.Remove(strTagName);
				if (_tagCollectionSource != null) {
					var tagWork = _tagCollectionSource[strTagName];
					if (tagWork != null)
					{
						_viewTagsAvailable.AddReplace(tagWork);
						_viewTagsAvailable[tagWork].IsSelected = true;
					}
				}
			}
		}

		private bool ActionCanDeleteTag(object objParam) {
			if (_viewTagsSelected == null)
				return false;
			return (_viewTagsSelected.SelectedCount > 0);
		}

		private void Tags_Load() {
			// Full rebuild each time; with no tag collection the available list ends up empty.
			_viewTagsAvailable.Clear();

			if (_tagCollectionSource != null) {
				foreach (Tag tag in _tagCollectionSource) {
					if (!IsTagSelected(tag.Name)) {
						_viewTagsAvailable.Add(tag);
					}
				}
			}
		}

		private bool IsTagSelected(string strTagName) {
			if (_sortedTagsSelected == null)
				return false;
			return _sortedTagsSelected.Contains(strTagName);
		}
	}
}
