using WelmeLio;
using WelmeLio.Core;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using Linker.Engine.Actions;
using Linker.Engine.Actions.Read;
using Linker.Engine.Actions.Update.LinksContent;
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Shared;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.Model.Helper;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink.Shared;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelLink
	{
	public class LinkTagsModel : LinkBaseModel, ILinkTagContainer, ITagContainer, IDropable
		{
		#region Display Colors
		//
		//	Shared collection of the display colors.
		//

		private readonly DisplayColorCollection _displayColors = DisplayColorCollection.Instance;
		#endregion

		#region Model
		private TagSource _tagSource;
		private CheckTagsCollection _viewTags;
		#endregion

		#region Variables
		private string _strTextEditing;
		private Tag _tagEditing;
		private string _tagNameEditing;

		private List<Tag> _listCheck;

		private ITracker _trackerLoad;
		private bool _bReprocess;
		private bool _bLoading;
		#endregion

		#region Constructor
		public LinkTagsModel(WelmeLio.Core.Architecture.ZoneManager.ZoneArea zoneAreaParent)
			: base(zoneAreaParent)
			{
			_viewTags = new CheckTagsCollection();
			_tagSource = new TagSource(_viewTags);

			if (!BaseCoreViewModel.InDesignMode())
				{
				AlignModels();
				}
			}
		#endregion


		#region Dispose
		//
		//	Clean-up steps when disposing of the object.
		//
		protected override void DisposeObject()
			{
			base.DisposeObject();

			if (_tagSource != null)
				{
				_tagSource.Dispose();
				_tagSource = null;
				}

			if (_viewTags != null)
				{
				_viewTags = null;
				}

			_trackerLoad = null;
			}
		#endregion

		#region Document
		//
		//	Occurs before the document is changed.
		//
		protected override void OnDocumentChanging()
			{
			//
			//	close any edits
			//
			CloseEdit(false);

			//
			//	remove any old hookups
			//
			if (LinkerDocument != null)
				{
				_viewTags.CollectionChanged -= Tags_CollectionChanged;
				_viewTags.SelectionChanged -= _viewTags_SelectionChanged;
				_viewTags.CheckChanged -= _viewTags_CheckChanged;
				_viewTags.BeginEdit -= _viewTags_BeginEdit;
				_viewTags.EndEdit -= _viewTags_EndEdit;
				}

			// Dropping the tracker makes the completion of any fetch for the old document fail the
			// identity check in SyncFetchTagChecksComplete.
			_trackerLoad = null;

			//
			//	pass it along
			//
			base.OnDocumentChanging();
			}


		//
		//	Occurs after the document is changed.
		//
		protected override void OnDocumentChanged()
			{
			//
			//	update as needed
			//
			_tagSource.LinkerDocument = LinkerDocument;

			//
			//	set up any new hookups
			//
			if (LinkerDocument != null)
				{
				_viewTags.CollectionChanged += Tags_CollectionChanged;
				_viewTags.CheckChanged += _viewTags_CheckChanged;
				_viewTags.SelectionChanged += _viewTags_SelectionChanged;
				_viewTags.BeginEdit += _viewTags_BeginEdit;
				_viewTags.EndEdit += _viewTags_EndEdit;
				}


			RaisePropertyChanged("Tags");

			//
			//	pass it along
			//
			base.OnDocumentChanged();
			}


		//
		//	Occurs after a selection link event is completed.
		//
		protected override void OnSelectionChanged()
			{
			//
			//	close any edits
			//
			CloseEdit(false);

			//
			//	kick off the update process
			//
			StartFetchTagChecks();

			//
			//	pass it along
			//
			base.OnSelectionChanged();
			}
		#endregion


		#region Display Refresh
		public override LinkPanelType PanelType
			{
			get
				{
				return LinkPanelType.Tags;
				}
			}


		public override DisplayElements Elements
			{
			get
				{
				return DisplayElements.LinkNamedTags | DisplayElements.LinkIncludedTags;
				}
			}


		public override int Frequency
			{
			get
				{
				return 750;
				}
			}


		//
		//	Start refreshing the requested display elements.
		//
		public override void StartRefresh(DisplayElements displayElements)
			{
			//
			//	refresh the list of named tags
			//
			if ((displayElements & DisplayElements.LinkNamedTags) != 0)
				{
				bool bReload = (displayElements & DisplayElements.Reload) == DisplayElements.Reload;
				// Reload is passed through so that the tag source can rebuild its list instead of
				// only refreshing it.
				_tagSource.StartRefresh(bReload);
				}

			//
			//	refresh the check state of the tags on the selected links
			//
			if ((displayElements & DisplayElements.LinkIncludedTags) != 0)
				{
				StartFetchTagChecks();
				}
			}
		#endregion


		#region View Logic
		//
		//	Occurs when the collection of tags changes.
		//
		private void Tags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
			{
			switch (args.Action)
				{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
					TextEditing = string.Empty;
					break;

				// A Reset marks the end of a load. An add requested while the list was still
				// loading is run now.
				case NotifyCollectionChangedAction.Reset:
					//
					//	run any add request that waited for the load
					//
					if (_addTagAfterLoad)
						{
						_addTagAfterLoad = false;
						CommandAddTag.Execute(null);
						}
					break;
				}
			}


		//
		//	Occurs when the selection of tags changes.
		//
		private void _viewTags_SelectionChanged(BoundItemCollectionSync<Guid, Tag, ItemCheckSync<Guid, Tag>> sender, WelmeLio.Core.MVVM.ViewModelListSync.Events.BoundSelectChangeSyncEventArgs<Guid, Tag> args)
			{
			if (_viewTags.SelectedCount == 1)
				{
				CloseEdit_Delayed(false);

				// Shows the selected tag's name only when the box is empty or already holds an
				// existing tag name. New text the user has typed is not overwritten by a
				// selection.
				if (string.IsNullOrWhiteSpace(_strTextEditing)
					|| TagCollectionHelper.ContainsName(_viewTags, _strTextEditing)
					)
					{
					TextEditing = args.Item.Model.Name;
					}
				}
			}


		//
		//	Occurs when the check state of a tag changes.
		//
		private void _viewTags_CheckChanged(BoundItemCollectionSync<Guid, Tag, ItemCheckSync<Guid, Tag>> sender, WelmeLio.Core.MVVM.ViewModelListSync.Events.BoundCheckChangeSyncEventArgs<Guid, Tag> args)
			{
			//
			//	early exit if loading current state because of a switch.
			//
			if (_bLoading)
				{
				return;
				}

			//
			//	close any edits
			//
			CloseEdit_Delayed(false);

			//
			//	Check if we are collating a larger list of changes.
			//	Otherwise, start processing this change.
			//
			if (_listCheck != null)
				{
				_listCheck.Add(args.Item.Model);
				}
			else
				{
				bool bSetCheck = args.Item.IsChecked.GetValueOrDefault();

				_listCheck = new List<Tag>();
				_listCheck.Add(args.Item.Model);

				// Checking one tag that is part of a multi-selection applies the same state to
				// every selected tag. The re-entrant events from these assignments land in the
				// list created above.
				if (args.Item.IsSelected)
					{
					foreach (ItemCheckSync<Guid, Tag> item in _viewTags.GetSelected())
						{
						item.IsChecked = bSetCheck;
						}
					}

				LinkerDocument.AsyncUpdate.StartUpdateLinkTags(LinkSelection.Links, _listCheck, bSetCheck);
				// Reset so that the next user check starts a new update instead of appending to
				// this finished one.
				_listCheck = null;
				}
			}


		//
		//	Occurs as we begin to edit a new tags information.
		//
		private void _viewTags_BeginEdit(BoundItemCollectionSync<Guid, Tag, ItemCheckSync<Guid, Tag>> sender, WelmeLio.Core.MVVM.ViewModelListSync.Events.BoundSelectEditSyncEventArgs<Guid,Tag> args)
			{
			// A clone is edited so that the listed tag keeps its name and position until the edit
			// is saved. On cancel, the clone is simply dropped.
			TagEditing = (Tag)args.Item.Model.Clone();

			RaisePropertyChanged("CanAdd");
			RaisePropertyChanged("CanChangeCheck");
			}

		//
		//	Occurs when we end editing the tag name.
		//
		private void _viewTags_EndEdit(BoundItemCollectionSync<Guid, Tag, ItemCheckSync<Guid, Tag>> sender, WelmeLio.Core.MVVM.ViewModelListSync.Events.BoundSelectEditSyncEventArgs<Guid, Tag> args)
			{
			if (_tagEditing != null)
				{
				Tag tagExisting = _viewTags.Find(_tagEditing.ID);
				if (tagExisting != null)
					{
					//
					//	was this a cancel?
					//
					if (args.Cancelled)
						{
						// A cancelled edit of a tag that was never stored removes the placeholder
						// row created by the add command.
						if (tagExisting.IsNew())
							{
							_viewTags.Remove(tagExisting);
							}
						}

					//
					//	otherwise, save the changes
					//
					else
						{
						// A new tag only changes the tag list. Renaming an existing tag also
						// refreshes the included tags and the link list, which show the tag name.
						DisplayElements displayElements = DisplayElements.LinkNamedTags;

						//  update the cached tag details
						tagExisting.UpdateFrom(_tagEditing);

						//  remove and re-add to re-sort the collection
						_viewTags.Remove(tagExisting);

						//  check if we add or update the details
						if (tagExisting.IsNew())
							{
							_tagSource.AddTag(tagExisting);
							}
						else
							{
							_tagSource.UpdateTag(tagExisting);
							displayElements |= DisplayElements.LinkIncludedTags | DisplayElements.LinkList;
							}

						//  re-add
						_viewTags.Add(tagExisting);

						//  best to update all links to get the new tag name updated in the lists.
						Zone.Mediator.SendAll(this, new MsgRefreshView(displayElements));
						}
					}

				// Cleared whether the edit was saved, cancelled, or the tag was no longer found,
				// so IsEditing goes false and the add, edit and delete commands re-enable.
				_tagEditing = null;
				}

			RaisePropertyChanged("CanAdd");
			RaisePropertyChanged("CanChangeCheck");
			}
		#endregion


		#region Tag Checks
		//
		//	Handle the processing of obtaining the tags check information.
		//
		private void StartFetchTagChecks()
			{
			if (!HaveDocument)
				{
				return;
				}

			// Only one fetch runs at a time. A request during a fetch cancels it and sets
			// _bReprocess, and the completion handler then starts a fresh fetch for the current
			// selection.
			if (_trackerLoad == null)
				{
				_bReprocess = false;
				_trackerLoad = LinkerDocument.AsyncRead.StartFetchTags(LinkSelection.Links, AsyncFetchTagChecksComplete);

				RaisePropertyChanged("LoadingMessage");
				RaisePropertyChanged("IsLoading");
				}
			else
				{
				_trackerLoad.Cancel();
				_bReprocess = true;
				}
			}

		/// <summary>
		/// Runs on whatever thread the read finishes on, so the result is posted to the UI
		/// dispatcher before any bound property or collection is touched.
		/// </summary>
		private void AsyncFetchTagChecksComplete(ITracker<FetchTagsResult> tracker)
			{
			//  jump onto the UI Thread for this (since we are firing updates to properties from a different thread which is highly frowned upon)
			Delegate d = new Action<ITracker<FetchTagsResult>>(SyncFetchTagChecksComplete);
			Application.Current.Dispatcher.BeginInvoke(d, new object[] { tracker });
			}

		private void SyncFetchTagChecksComplete(ITracker<FetchTagsResult> tracker)
			{
			//
			//	early exit if this is not our request.
			//
			if (tracker != _trackerLoad)
				{
				return;
				}
			// Cleared before the reprocess check so that StartFetchTagChecks below starts a new
			// fetch instead of cancelling again.
			_trackerLoad = null;

			//
			//	update our display pass.
			//
			FetchTagsResult result = null;
			result = tracker.Result;
			TagChecks_Update(result.Tags, LinkSelection.LinkCount);

			//
			//	process any reprocess requests
			//
			if (_bReprocess)
				{
				StartFetchTagChecks();
				return;
				}

			RaisePropertyChanged("CanAdd");
			RaisePropertyChanged("CanChangeCheck");
			RaisePropertyChanged("LoadingMessage");
			RaisePropertyChanged("IsLoading");
			}


		//
		//	Update the tag check state.
		//
		private void TagChecks_Update(Dictionary<Guid, LinkTag> tagSet, int intFullCount)
			{
			// _bLoading makes _viewTags_CheckChanged ignore the check events raised here, so that
			// showing the loaded state is not sent back as a user change to the links.
			_bLoading = true;
			_viewTags.SetCheckedItems(item =>
				{
				LinkTag ltag = null;
				if (tagSet.TryGetValue(item.ID, out ltag))
					{
					if (ltag.PageCount != intFullCount)
						{
						return null;
						}
					else
						{
						return true;
						}
						
					}
					return false;
				});
			_bLoading = false;
			}


		//
		//	Reset the tag checks.
		//
		private void TagChecks_Reset()
			{
			// Same guard as in TagChecks_Update: a display-only reset must not write tag changes
			// to the links.
			_bLoading = true;
			_viewTags.SetCheckedItems(item => false);
			_bLoading = false;
			}
		#endregion


		#region IDropable
		//
		//	Does drop support move?  This is intended to indicate if it can support a non-copy type 
		//	operation.  Typically, it's not meaninful to support this concept with tags/people.
		//
		public bool DropSupportsMove()
			{
			return false;
			}


		//
		//	This will handle the drag drop operation.  All pre-validation has already occurred using
		//	the CanDropData call.
		//
		//	The only parameter of interest are:
		//		dataObject		contains the data we are dragging.
		//		element			the drop target that received this operation.
		//
		public void DropData(System.Windows.IDataObject dataObject, IDropableElement element)
			{
			ItemCheckSync<Guid, Tag> entry = element as ItemCheckSync<Guid, Tag>;
			if (entry != null)
				{
				//
				//	process the request to add to the tag
				//
				InteractiveExchange.StartExchange(dataObject, LinkerDocument, entry.Model.MakeLocation());
				// The exchange can add the dropped items to the tag, so the check states for the
				// current links are fetched again.
				StartFetchTagChecks();
				}
			}


		//
		//	Validate that we can drop the data on this element.  
		//
		public bool CanDropData(System.Windows.IDataObject dataObject, IDropableElement element)
			{
			return element is ItemCheckSync<Guid, Tag>
				&& InteractiveExchange.HasExchangeData(dataObject);
			}
		#endregion


		#region Properties
		public CheckTagsCollection Tags
			{
			get { return _viewTags; }
			}


		public DisplayColorCollection DisplayColors
			{
			get { return _displayColors; }
			}


		public string TextEditing
			{
			get
				{
				return _strTextEditing;
				}

			set
				{
				value = TagHelper.CleanTagNameEdit(value);
				SetAndNotify(ref _strTextEditing, value);
				}
			}

		public Tag TagEditing
			{
			get
				{
				return _tagEditing;
				}

			set
				{
				SetAndNotify(ref _tagEditing, value);

				// Keeps the bound name field in step with the edited tag, and clears it when
				// editing ends.
				_tagNameEditing = _tagEditing != null ? _tagEditing.Name : null;
				}
			}


		public bool IsEditing
			{
			get
				{
				return _tagEditing != null;
				}
			}

		public string TagNameEditing
			{
			get
				{
				return _tagNameEditing;
				}

			set
				{
				value = TagHelper.CleanTagNameEdit(value);

				// Only valid while a tag is being edited; _tagEditing must be non-null here.
				_tagEditing.Name = value;
				SetAndNotify(ref _tagNameEditing, value);
				}
			}


		public bool CanAdd
			{
			get
				{
				// Adding and changing checks are both blocked while check states are loading,
				// because the current checks do not yet match the selection.
				if (_trackerLoad != null)
					{
					return false;
					}

				if (_tagEditing != null)
					{
					//
					//	currently edditing a tag
					//
					return false;
					}

				return true;
				}
			}


		public bool CanChangeCheck
			{
			get
				{
				if (_trackerLoad != null)
					{
					return false;
					}

				if (_tagEditing != null)
					{
					//
					//	currently edditing a tag
					//
					return false;
					}

				return HaveLinks;
				}
			}



		public string LoadingMessage
			{
			get
				{
				if (_trackerLoad != null)
					{
					return "Loading...";
					}

				if (LinkSelection.Links.Count == 0)
					{
					return "Select one or more links";
					}

				return string.Empty;
				}
			}


		public bool IsLoading
			{
			get
				{
				// Also true with no links selected, so that the message "Select one or more links"
				// is shown in place of the tag checks.
				return _trackerLoad != null || LinkSelection.Links.Count == 0;
				}
			}

		#endregion



		#region Command Buttons

		//
		//	command: select all
		//

		private RelayCommand _cmdSelectAll;
		//
		//	Action on the select all command.
		//
		public ICommand CommandSelectAll
			{
			get
				{
				if (_cmdSelectAll == null)
					{
					_cmdSelectAll = new RelayCommand(ActionSelectAll, CanSelectAll);
					}

				return _cmdSelectAll;
				}
			}
		private void ActionSelectAll(object objParams)
			{
			//
			//	Is our document loaded?
			//
			if (!DocumentCapabilities.CanView(LinkerDocument))
				{
				return;
				}

			_viewTags.SelectAllItems(true);
			}
		//
		//	Validate we can run the select all command.	
		//
		private bool CanSelectAll(object objParams)
			{
			//
			//	Is our document loaded?
			//
			if (!DocumentCapabilities.CanView(LinkerDocument))
				{
				return false;
				}

			return _viewTags.SelectedCount < _viewTags.Count;
			}



		//
		//	command: select none
		//

		private RelayCommand _cmdSelectNone;
		//
		//	Action on the select none command.
		//
		public ICommand CommandSelectNone
			{
			get
				{
				if (_cmdSelectNone == null)
					{
					_cmdSelectNone = new RelayCommand(ActionSelectNone, CanSelectNone);
					}

				return _cmdSelectNone;
				}
			}
		void ActionSelectNone(object objParams)
			{
			//
			//	Is our document loaded?
			//
			if (!DocumentCapabilities.CanView(LinkerDocument))
				{
				return;
				}

			_viewTags.SelectAllItems(false);
			}

		//
		//	Validate we can run the select none command.	
		//
		bool CanSelectNone(object objParams)
			{
			//
			//	Is our document loaded?
			//
			if (!DocumentCapabilities.CanView(LinkerDocument))
				{
				return false;
				}

			return _viewTags.SelectedCount > 0;
			}



		//
		//	command: check selected
		//

		private RelayCommand _cmdCheckSelected;
		//
		//	Action on the check selected command.
		//
		public ICommand CommandCheckSelected
			{
			get
				{
				if (_cmdCheckSelected == null)
					{
					_cmdCheckSelected = new RelayCommand(ActionCheckSelected, CanCheckSelected);
					}

				return _cmdCheckSelected;
				}
			}
		private void ActionCheckSelected(object objParams)
			{
			//
			//	is our document loaded?
			//
			if (!DocumentCapabilities.CanUpdate(LinkerDocument))
				{
				return;
				}

			// The parameter "S" means set the check. Any other value clears it.
			bool bSetCheck = objParams.GetParameter<string>("S") == "S";

			//
			//	Create lookup hash of the selected items.
			//
			HashSet<Tag> hsSelection = new HashSet<Tag>(_viewTags.GetSelectedItems());

			//
			//	update the links.
			//
			_listCheck = new List<Tag>();

			//
			//	Update the selected tags to checked or unchecked.
			//
			_viewTags.SetCheckedItems(i => hsSelection.Contains(i), bSetCheck);

			//  update our lists with the tag change.
			LinkerDocument.AsyncUpdate.StartUpdateLinkTags(LinkSelection.Links, _listCheck, bSetCheck);

			_listCheck = null;
			}

		//
		//	Validate that we can run the check selected command.
		//
		private bool CanCheckSelected(object objParams)
			{
			//
			//	is our document loaded and ready for updates
			//
			if (!DocumentCapabilities.CanUpdate(LinkerDocument))
				{
				return false;
				}

			//
			//	Do we have any active links?
			//
			if (!HaveLinks)
				{
				return false;
				}

			return _viewTags.SelectedCount > 0;
			}



		//
		//	command: check all
		//

		private RelayCommand _cmdCheckAll;
		//
		//	Action on the check all command.
		//
		public ICommand CommandCheckAll
			{
			get
				{
				if (_cmdCheckAll == null)
					{
					_cmdCheckAll = new RelayCommand(ActionCheckAll, CanCheckAll);
					}

				return _cmdCheckAll;
				}
			}
		private void ActionCheckAll(object objParams)
			{
			//
			//	is our document loaded?
			//
			if (!DocumentCapabilities.CanUpdate(LinkerDocument))
				{
				return;
				}

			bool bSetCheck = objParams.GetParameter<string>("S") == "S";

			//
			//	update the links.
			//
			_listCheck = new List<Tag>();

			//
			//	Update all tags in the current layout to checked or unchecked (based on parameter)
			//
			_viewTags.SetCheckedItems(i => true, bSetCheck);

			LinkerDocument.AsyncUpdate.StartUpdateLinkTags(LinkSelection.Links, _listCheck, bSetCheck);

			_listCheck = null;
			}

		//
		//	Validate that we can run the check all command.
		//
		private bool CanCheckAll(object objParams)
			{
			//
			//	is our document loaded and ready for updates
			//
			if (!DocumentCapabilities.CanUpdate(LinkerDocument))
				{
				return false;
				}

			//
			//	Do we have any active links?
			//
			if (!HaveLinks)
				{
				return false;
				}

			// With "S" (check), the command is enabled only while some tag is unchecked. Otherwise
			// (uncheck) it needs at least one checked tag.
			if (objParams.GetParameter<string>("S") == "S")
				{
				return _viewTags.CheckedCount < _viewTags.Count;
				}
			
			return _viewTags.CheckedCount > 0;
			}
		#endregion

		#region Command - Add Tag
		//
		//	command: Add Tag
		//

		private RelayCommand _cmdAddTag;
		//
		//	Action on the add tag command.
		//
		public ICommand CommandAddTag
			{
			get
				{
				if (_cmdAddTag == null)
					{
					_cmdAddTag = new RelayCommand(ActionAddTag, CanAddTag);
					}

				return _cmdAddTag;
				}
			}

		private bool _addTagAfterLoad = false;

		private void ActionAddTag(object objParams)
			{
			//
			//	Early exit if we are already adding a tag
			//
			if (IsEditing)
				{
				return;
				}

			//
			//	delay adding if we are in the middle of a view load
			//
			if (!_tagSource.InitialLoad)
				{
				_addTagAfterLoad = true;
				return;
				}

			//
			//	Create a new tag with a default name.
			//
			Tag tagNew = TagCollectionHelper.AddNextName(_viewTags, "New Tag");

			//
			//	Start the edit process.
			//
			ItemCheckSync<Guid, Tag> item = _viewTags.FindEntry(tagNew);
			if (item != null)
				{
				item.IsEditing = true;
				}
			}

		//
		//	Validate if we can run the add tag command.
		//
		private bool CanAddTag(object objParams)
			{
			//
			//	is our document loaded and ready for updates
			//
			if (!DocumentCapabilities.CanUpdate(LinkerDocument))
				{
				return false;
				}

			//
			//	Already have a tag in edit
			//
			if (IsEditing)
				{
				return false;
				}

			return true;
			}
		#endregion

		#region Tag Edit
		//
		//	command: Tag Edit
		//

		private RelayCommand _cmdTagEdit;
		//
		//	Action on the tag edit command.
		//
		public ICommand CommandTagEdit
			{
			get
				{
				if (_cmdTagEdit == null)
					{
					_cmdTagEdit = new RelayCommand(ActionTagEdit, CanTagEdit);
					}

				return _cmdTagEdit;
				}
			}

		private void ActionTagEdit(object objParams)
			{
			//
			//	resolve object parameter
			//
			ItemCheckSync<Guid, Tag> entry = ResolveContextTag(objParams);

			//
			//	Start the edit process.
			//
			if (entry != null)
				{
				entry.IsEditing = true;
				}
			}

		//
		//	Validate if we can run the tag edit command.
		//
		private bool CanTagEdit(object objParams)
			{
			//
			//	is our document loaded and ready for updates
			//
			if (!DocumentCapabilities.CanUpdate(LinkerDocument))
				{
				return false;
				}

			//
			//	Already have a tag in edit
			//
			if (IsEditing)
				{
				return false;
				}

			return HaveContextTag(objParams);
			}
		#endregion


		#region Command - Delete Tags
		//
		//	command: Delete Tags
		//

		private RelayCommand _cmdDeleteTags;
		//
		//	Action on the delete tags command.
		//
		public ICommand CommandDeleteTag
			{
			get
				{
				if (_cmdDeleteTags == null)
					{
					_cmdDeleteTags = new RelayCommand(ActionDeleteTags, CanDeleteTags);
					}

				return _cmdDeleteTags;
				}
			}

		private void ActionDeleteTags(object objParams)
			{
			//
			//	resolve object parameter
			//
			IList<ItemCheckSync<Guid, Tag>> items = ResolveContextTags(objParams);

			//
			//	Create a confirmation message
			//
			MsgActionConfirmMultiple msg = new MsgActionConfirmMultiple()
				{
				Name = "Confirm Delete",
				Message = "Are you sure you want to delete the selected tag(s)?",
				Items = items.Select(t => t.Model).ToList()
				};

			//
			//	Send the message.  We will look for the result.
			//
			WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Mediator.SendOne(this, msg);
			if (msg.Proceed)
				{
				//
				//	Delete the tags in this document
				//
				_tagSource.DeleteTags(items.Select(t => t.Model));
				}
			}

		private bool CanDeleteTags(object objParams)
			{
			//
			//	is our document loaded?
			//
			if (!DocumentCapabilities.CanView(LinkerDocument))
				{
				return false;
				}

			//
			//	Already have a tag in edit
			//
			if (IsEditing)
				{
				return false;
				}

			return HaveContextTags(objParams);
			}

		#endregion


		#region Command - Tag Add
		//
		//	command: Tag Add
		//

		private RelayCommand _cmdTagAdd;
		//
		//	Action on the tag add command.
		//
		public ICommand CommandTagAdd
			{
			get
				{
				if (_cmdTagAdd == null)
					{
					_cmdTagAdd = new RelayCommand(ActionTagAdd, CanTagAdd);
					}

				return _cmdTagAdd;
				}
			}

		private void ActionTagAdd(object obj)
			{
			string strTagName = TagHelper.CleanTagName(_strTextEditing);

			if (string.IsNullOrWhiteSpace(strTagName))
				{
				//
				//	early exit if invalid name
				//
				return;
				}

			// Matches the check in CanTagAdd, because the command can still run after the text
			// changes.
			if (TagCollectionHelper.ContainsName(_viewTags, strTagName))
				{
				//
				//	early exit if tag name is already there
				//
				return;
				}

			//
			//	create new tag with tag entered in the search box.
			//
			Tag tagNew = Tag.Create(strTagName, DisplayColorCollection.Instance.GetRandomColor());
			// Stored through the tag source first, then shown in the view. The search text is
			// cleared afterwards, so the add command disables until a new name is typed.
			_tagSource.AddTag(tagNew);

			_viewTags.Add(tagNew);

			//  send out an update message to all views.
			base.Zone.Mediator.SendAll(this, new MsgRefreshView(DisplayElements.LinkNamedTags));

			TextEditing = string.Empty;
			}

		private bool CanTagAdd(object obj)
			{
			//
			//	is our document loaded?
			//
			if (!DocumentCapabilities.CanUpdate(LinkerDocument))
				{
				return false;
				}

			//
			//	Already have a tag in edit
			//
			if (IsEditing)
				{
				return false;
				}

			string strTagName = TagHelper.CleanTagName(_strTextEditing);

			//
			//	in a valid name?
			//
			if (string.IsNullOrWhiteSpace(strTagName))
				{
				//  invalid name.
				return false;
				}

			//
			//	already existing name?
			//
			if (TagCollectionHelper.ContainsName(_viewTags, strTagName))
				{
				//  already in collection
				return false;
				}

			return true;
			}
		#endregion


		#region Command - Save Tag
		//
		//	command: Save
		//

		private RelayCommand _cmdTagSave;
		//
		//	Action on the save command.
		//
		public ICommand CommandTagSave
			{
			get
				{
				if (_cmdTagSave == null)
					{
					_cmdTagSave = new RelayCommand(ActionTagSave, CanTagSave);
					}

				return _cmdTagSave;
				}
			}

		private void ActionTagSave(object obj)
			{
			CloseEdit(true);
			}

		private bool CanTagSave(object obj)
			{
			return CanSaveEdit();
			}
		#endregion


		#region Command - Save Tag Cancel
		//
		//	command: Cancel
		//

		private RelayCommand _cmdTagSaveCancel;
		//
		//	Action on the cancel command.
		//
		public ICommand CommandTagSaveCancel
			{
			get
				{
				if (_cmdTagSaveCancel == null)
					{
					_cmdTagSaveCancel = new RelayCommand(ActionTagSaveCancel);
					}

				return _cmdTagSaveCancel;
				}
			}

		private void ActionTagSaveCancel(object obj)
			{
			CloseEdit(false);
			}
		#endregion


		#region Helpers
		private void CloseEdit_Delayed(bool bSave)
			{
			// The close waits 10 ms and then runs back on the UI synchronization context. This
			// lets the selection or check event that triggered it finish before the edit row is
			// closed. It must be called from the UI thread, because
			// FromCurrentSynchronizationContext needs one.
			Task.Delay(10).ContinueWith(_ =>
				{
				CloseEdit(bSave);
				}
			, TaskScheduler.FromCurrentSynchronizationContext());
			}

		public void CloseEdit(bool bSave)
			{
			if (_viewTags != null)
				{
				// The collection takes a cancel flag, so saving means not cancelling.
				_viewTags.CloseEdit(!bSave);
				}
			}

		public bool CanSaveEdit()
			{
			if (!IsEditing)
				{
				return false;
				}

			// Names are compared without regard to case. Saving is blocked only when another tag
			// already has the name, so keeping a tag's own name is allowed.
			Tag tag = _viewTags.Find(t => string.Compare(t.Name, _tagEditing.Name, true) == 0);
			if (tag != null && tag.ID != _tagEditing.ID)
				{
				return false;
				}

			return true;
			}
		#endregion

		#region helpers
		//
		//	Does our context have a valid tag?
		//
		private bool HaveContextTag(object objParams)
			{
			//
			//	early exit if we do not have a document
			//
			if (!HaveDocument)
				{
				return false;
				}

			if (objParams == null)
				{
				//
				//	no parameter, so do we have a selected tag?
				//
				return _viewTags.SelectedCount == 1;
				}			

			//
			//	we have a parameter, so it needs to be the right type.
			//
			return objParams is ItemCheckSync<Guid, Tag>; 
			}


		//
		//	Resolve the context tag.
		//
		private ItemCheckSync<Guid, Tag> ResolveContextTag(object objParams)
			{
			//
			//	early exit if we do not have a document
			//
			if (!HaveDocument)
				{
				return null;
				}

			if (objParams != null)
				{
				//
				//	Attempt to convert to the right type
				//
				return objParams as ItemCheckSync<Guid, Tag>;
				}

			if (_viewTags.SelectedCount == 1)
				{
				//
				//	no parameter, so do we have a selected entry?
				//
				return _viewTags.FirstSelectedEntry();
				}

			return null;
			}


		private bool HaveContextTags(object objParams)
			{
			//
			//	early exit if we do not have a document
			//
			if (!HaveDocument)
				{
				return false;
				}

			if (objParams == null)
				{
				//
				//	no parameter, so do we have a selected tag?
				//
				return _viewTags.SelectedCount > 0;
				}

			//
			//	we have a parameter, so it needs to be the right type.
			//
			return objParams is ItemCheckSync<Guid, Tag>;
			}


		//
		//	Resolve the context tags.
		//
		private IList<ItemCheckSync<Guid, Tag>> ResolveContextTags(object objParams)
			{
			//
			//	early exit if we do not have a document
			//
			if (!HaveDocument)
				{
				// Returns null with no document. The delete command can only run after
				// HaveContextTags has required a document.
				return null;
				}

			if (objParams == null)
				{
				//
				//	no parameter, so do we have a selected entry?
				//
				return _viewTags.GetSelected().ToList();
				}

			ItemCheckSync<Guid, Tag> item = objParams as ItemCheckSync<Guid, Tag>;
			if (item != null)
				{
				// When a tag that is part of the selection is clicked, the whole selection is
				// deleted. An unselected tag is handled on its own.
				if (item.IsSelected)
					{
					return _viewTags.GetSelected().ToList();
					}
				else
					{
					return new List<ItemCheckSync<Guid, Tag>>() { item };
					}
				}

			return null;
			}
		#endregion
		}
	}
