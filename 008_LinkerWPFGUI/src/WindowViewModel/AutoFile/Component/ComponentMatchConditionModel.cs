/*
 * Binds a rule's link-match condition to an editor. Four booleans toggle the Title, URL,
 * Description and Content bits of LinkMatch.AppliesTo. A checkable list of OnlineState values,
 * together with an all/specific switch, decides LinkMatch.StatesMatch, where null means every
 * state matches. Setting Rule hooks the rule's LinkMatch change events and the list's check
 * events, and LoadStatesMatch copies the rule's state list into the checkboxes. Edits go back to
 * the rule when boxes are checked or the all switch changes, and rule changes come forward through
 * _ruleBase_PropertyChanged, which re-reads the states and re-raises the element flags.
 */
using Linker.Engine.AutoFile.Rules;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.Text.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Linker.WPFGUI.WindowViewModel.AutoFile.Component
{
    public class ComponentMatchConditionModel : WelmeLio.Core.Common.NotificationObject
    {
        /// <summary>
        /// Two choices for a bool selector: false shows "Does" and true shows "Does Not".
        /// </summary>
        readonly List<KeyValuePair<bool, string>> _listInvert;
        Rule_Base _ruleBase;
        /// <summary>
        /// True only while LoadStatesMatch rewrites the checkboxes, so the CheckChanged events this
        /// causes do not write a partial list back into the rule.
        /// </summary>
        bool _loadingStates;
        readonly BoundItemCollectionCheck<ListEntry<OnlineState>, WelmeLio.Core.MVVM.ViewModel.BoundTypes.ItemCheck<ListEntry<OnlineState>>> _onlineStateList;
        /// <summary>
        /// True mirrors a null StatesMatch on the rule; it starts true so an editor with no rule
        /// shows all states.
        /// </summary>
        bool _matchAllStates = true;

        public ComponentMatchConditionModel()
        {
            _listInvert = new List<KeyValuePair<bool, string>>() {
                new KeyValuePair<bool, string>(false, "Does"),
                new KeyValuePair<bool, string>(true, "Does Not")
            };
            _onlineStateList = new BoundItemCollectionCheck<ListEntry<OnlineState>, WelmeLio.Core.MVVM.ViewModel.BoundTypes.ItemCheck<ListEntry<OnlineState>>>((item) => new WelmeLio.Core.MVVM.ViewModel.BoundTypes.ItemCheck<ListEntry<OnlineState>>(item));
            // The list holds each OnlineState display entry once for the model's lifetime; a rule
            // only changes which entries are checked.
            _onlineStateList.Load(Enum<OnlineState>.GetDisplayList());
        }

        public Rule_Base Rule
        {
            get { return _ruleBase; }
            set
            {
                if (!Equals(_ruleBase, value))
                {
                    // Handlers are detached from the old rule first so its LinkMatch can no longer
                    // push notifications into this model.
                    if (_ruleBase != null)
                    {
                        _onlineStateList.CheckChanged -= _onlineStateList_CheckChanged;
                        _ruleBase.LinkMatch.PropertyChanged -= _ruleBase_PropertyChanged;
                    }
                    _ruleBase = value;
                    // Loading runs before CheckChanged is re-attached, so setting the boxes for
                    // the new rule cannot write back into it; with a null rule every box is
                    // cleared and all states is selected.
                    LoadStatesMatch();
                    if (_ruleBase != null)
                    {
                        _ruleBase.LinkMatch.PropertyChanged += _ruleBase_PropertyChanged;
                        _onlineStateList.CheckChanged += _onlineStateList_CheckChanged;
                    }
                    RaisePropertyChanged(() => StatesMatchAll);
                    RaisePropertyChanged(() => StatesMatchSpecific);
                    RaisePropertyChanged(() => Rule);
                }
            }
        }

        public bool StatesMatchAll
        {
            get { return _matchAllStates; }
            set
            {
                // Only on a real change. Choosing all stores null on the rule, and choosing
                // specific stores the values currently checked: two checked boxes give a two-item
                // list, and none checked gives an empty list rather than null.
                if (SetAndNotify(ref _matchAllStates, value, () => StatesMatchAll))
                {
                    RaisePropertyChanged(() => StatesMatchSpecific);
                    _ruleBase.LinkMatch.StatesMatch = _matchAllStates ? null : _onlineStateList.GetCheckedItems().Select(item => item.Value).ToList();
                }
            }
        }
        public bool StatesMatchSpecific
        {
            get { return !_matchAllStates; }
            set { if (SetAndNotify(ref _matchAllStates, !value, () => StatesMatchSpecific)) { RaisePropertyChanged(() => StatesMatchAll); } }
        }

        public bool ElementTitle
        {
            // Each Element property reads one bit of AppliesTo and reports false when there is no
            // rule; the setters ignore writes without a rule and notify only when SetFlag actually
            // changed the bit.
            get { return _ruleBase == null ? false : _ruleBase.LinkMatch.AppliesTo.HasFlag(LinkElement.Title); }
            set
            {
                if (_ruleBase == null)
                    return;
                if (SetFlag(LinkElement.Title, value))
                    RaisePropertyChanged(() => ElementTitle);
            }
        }
        public BoundItemCollectionCheck<ListEntry<OnlineState>, WelmeLio.Core.MVVM.ViewModel.BoundTypes.ItemCheck<ListEntry<OnlineState>>> OnlineStateList => _onlineStateList;
        public bool ElementURL
        {
            get { return _ruleBase == null ? false : _ruleBase.LinkMatch.AppliesTo.HasFlag(LinkElement.URL); }
            set
            {
                if (_ruleBase == null)
                    return;
                if (SetFlag(LinkElement.URL, value))
                    RaisePropertyChanged(() => ElementURL);
            }
        }
        public bool ElementDescription
        {
            get { return _ruleBase == null ? false : _ruleBase.LinkMatch.AppliesTo.HasFlag(LinkElement.Description); }
            set
            {
                if (_ruleBase == null)
                    return;
                if (SetFlag(LinkElement.Description, value))
                    RaisePropertyChanged(() => ElementDescription);
            }
        }
        public bool ElementContent
        {
            get { return _ruleBase == null ? false : _ruleBase.LinkMatch.AppliesTo.HasFlag(LinkElement.Content); }
            set
            {
                if (_ruleBase == null)
                    return;
                if (SetFlag(LinkElement.Content, value))
                    RaisePropertyChanged(() => ElementContent);
            }
        }

        public IEnumerable<KeyValuePair<bool, string>> InvertList => _listInvert;
        public IEnumerable<ListEntry<ElementComparision>> ComparisionList => Enum<ElementComparision>.GetDisplayList();

        void _onlineStateList_CheckChanged(BoundItemCollection<ListEntry<OnlineState>, WelmeLio.Core.MVVM.ViewModel.BoundTypes.ItemCheck<ListEntry<OnlineState>>> sender, WelmeLio.Core.MVVM.ViewModelList.Events.BoundCheckChangeEventArgs<ListEntry<OnlineState>> args)
        {
            // Ignored during LoadStatesMatch. Otherwise, in all-states mode the rule keeps null,
            // and in specific mode every check change rewrites the full list of checked values.
            if (_loadingStates)
                return;
            _ruleBase.LinkMatch.StatesMatch = _matchAllStates ? null : _onlineStateList.GetCheckedItems().Select(item => item.Value).ToList();
        }
        void _ruleBase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a StatesMatch change reloads the checkboxes and the all/specific switch; every
            // LinkMatch change re-raises the four element flags because AppliesTo may have moved.
            if (e.PropertyName == nameof(_ruleBase.LinkMatch.StatesMatch))
            {
                LoadStatesMatch();
                RaisePropertyChanged(() => StatesMatchAll);
                RaisePropertyChanged(() => StatesMatchSpecific);
            }
            RaisePropertyChanged(() => ElementTitle);
            RaisePropertyChanged(() => ElementURL);
            RaisePropertyChanged(() => ElementDescription);
            RaisePropertyChanged(() => ElementContent);
        }

        void LoadStatesMatch()
        {
            _loadingStates = true;
            // A non-null list, even an empty one, selects specific mode with exactly the listed
            // states checked.
            if (_ruleBase?.LinkMatch?.StatesMatch != null)
            {
                _onlineStateList.SetCheckedItems((item) => _ruleBase.LinkMatch.StatesMatch.Contains(item.Value));
                _matchAllStates = false;
            }
            else
            {
                _onlineStateList.SetCheckedItems((item) => false);
                _matchAllStates = true;
            }
            _loadingStates = false;
        }

        bool SetFlag(LinkElement linkElement, bool bSet)
        {
            // Compares whether the bit is set with the wanted value. With AppliesTo holding Title
            // and URL, SetFlag(URL, true) finds the bit already set and returns false,
            // SetFlag(Content, true) ORs it in and returns true, and SetFlag(Title, false) masks
            // it out and returns true.
            if ((_ruleBase.LinkMatch.AppliesTo & linkElement) != 0 != bSet)
            {
                if (bSet)
                    _ruleBase.LinkMatch.AppliesTo |= linkElement;
                else
                    _ruleBase.LinkMatch.AppliesTo &= ~linkElement;
                return true;
            }
            return false;
        }
    }
}
