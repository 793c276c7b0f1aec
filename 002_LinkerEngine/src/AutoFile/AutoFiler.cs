/*
 * Holds an editable, saveable set of filing rules and records each edit for undo. The rule
 * collection is created with this object as its root, so rules report property changes and item
 * adds, removes and moves back through the IRuleRoot methods. Each report can become an undo
 * action, pushed onto the undo stack or an open batch, and is then raised as RuleChanged. The
 * whole object round-trips as JSON through a file or a string. A save with reset sets the undo
 * stack's storage marker, and HasChanged compares against that marker.
 */
using Linker.Engine.AutoFile.Rules.Helper;
using Linker.Engine.AutoFile.Rules.Interface;
using Linker.Engine.AutoFile.Rules.Shared;
using WelmeLio.Core.Text.Serialisation.JSON;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Linker.Engine.AutoFile
{
    using WelmeLio.Core.ActionUndoStructure;
    using WelmeLio.Core.ActionUndoStructure.Interfaces;
    using WelmeLio.Core.ActionUndoStructure.UndoAction;
    using WelmeLio.Core.Collections.Events;
    using Rules.UndoAction;

    public class AutoFiler :
        IRuleRoot
    {
        private readonly RuleCollection _ruleCollection;

        private string _strFileName = string.Empty;

        int _intChangeCount = 0;
        readonly ActionUndoBroker _actionUndoBroker;
        /// <summary>
        /// Target for new undo actions: the broker's undo stack normally, or an UndoBatch between
        /// EnterUndoBatch and ExitUndoBatch.
        /// </summary>
        IActionContainer _currentUndoContainer;
        /// <summary>
        /// Off by default, so edits made before a caller enables it are not recorded for undo,
        /// though RuleChanged still fires.
        /// </summary>
        bool _undoEnabled = false;

        /// <summary>
        /// Grows on each save or string export with reset, by the value ResetChanges returns, and
        /// by one when SaveAs adopts a new path; the copy constructor carries it over.
        /// </summary>
        int _intVersion = 0;

        public AutoFiler()
        {
            _ruleCollection = new RuleCollection(this);

            _actionUndoBroker = new ActionUndoBroker();
            _currentUndoContainer = _actionUndoBroker.UndoStack;

        }

        /// <summary>
        /// Deep copy used by Clone: file name and version are kept and every rule is cloned into a
        /// new collection, but the copy starts with its own empty undo history.
        /// </summary>
        AutoFiler(AutoFiler ruleSetCopy)
        {
            _strFileName = ruleSetCopy._strFileName;
            _intVersion = ruleSetCopy._intVersion;

            _ruleCollection = new RuleCollection(this);

            _actionUndoBroker = new ActionUndoBroker();
            _currentUndoContainer = _actionUndoBroker.UndoStack;

            foreach (var link in ruleSetCopy.Rules)
            {
                _ruleCollection.Add(link.Clone());
            }
            _ruleCollection.ResetChanges();
        }

        [XmlIgnore]
        public string Name
        {
            // Shows the file name without folder or extension, e.g. a path ending in inbox.cleaner
            // gives inbox, or New Rule Set when no file is set.
            get
            {
                if (string.IsNullOrEmpty(_strFileName))
                {
                    return ("New Rule Set");
                }

                return (Path.GetFileNameWithoutExtension(_strFileName));
            }
        }

        [XmlIgnore]
        public string FileName => _strFileName;

        [XmlIgnore]
        public ActionUndoBroker UndoBroker => _actionUndoBroker;

        [XmlIgnore]
        public bool UndoEnabled
        {
            get { return (_undoEnabled); }
            set { _undoEnabled = value; }
        }

        [XmlIgnore]
        public int Version
        {
            get { return (_intVersion); }
        }

        public RuleCollection Rules => _ruleCollection;

        public event Events.RuleChangeEventDelegate RuleChanged;

        protected virtual void OnRuleChanged(Events.RuleChangeAction changeAction, IRuleElement jobElement)
        {
            if (RuleChanged != null)
            {
                jobElement = jobElement.GetElement();
                RuleChanged(this, new Events.RuleChangeEventArgs(changeAction, jobElement.GetContainer(), jobElement));
            }
        }

        protected virtual void OnRuleChanged(Events.RuleChangeAction changeAction, IItemContainer jobContainer, Object jobRule)
        {
            if (RuleChanged != null)
            {
                RuleChanged(this, new Events.RuleChangeEventArgs(changeAction, jobContainer, jobRule));
            }
        }

        public event EventHandler CleanerChanged;

        protected virtual void OnCleanerChanged()
        {
            if (CleanerChanged != null)
            {
                CleanerChanged(this, EventArgs.Empty);
            }
        }

        public AutoFiler Clone()
        {
            return (new AutoFiler(this));
        }

        /// <summary>
        /// True when the undo stack is not at the storage marker set by the last ToFile or ToString
        /// call with reset.
        /// </summary>
        public bool HasChanged()
        {
            return (!_actionUndoBroker.UndoStack.AtStorageMarker());
        }

        /// <summary>
        /// Opens a batch so later edits group into one undo step; if a batch is already open it is
        /// kept and false is returned, telling the caller it did not open one.
        /// </summary>
        public bool EnterUndoBatch()
        {
            if (!(_currentUndoContainer is UndoBatch))
            {
                _currentUndoContainer = new UndoBatch();
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Pushes the open batch onto the undo stack only if it holds actions, so an empty batch
        /// leaves no undo step, then routes later actions straight to the stack again. With no
        /// batch open it pushes nothing and returns false.
        /// </summary>
        public bool ExitUndoBatch()
        {
            UndoBatch newBatch = _currentUndoContainer as UndoBatch;

            bool bAdded = false;

            if (newBatch?.Count > 0)
            {
                _actionUndoBroker.UndoStack.Push(newBatch);
                bAdded = true;
            }

            _currentUndoContainer = _actionUndoBroker?.UndoStack;
            return (bAdded);
        }

        public bool CanAutoSave()
        {
            // False for a rule set never tied to a file, since its path is empty, and false if the
            // file no longer exists.
            return (File.Exists(_strFileName));
        }

        public void Save()
        {
            ToFile(_strFileName, this, true);
        }

        public void SaveAs(string strFileName)
        {
            // Forces the .cleaner extension in the same folder, e.g. C:\rules\inbox.txt becomes
            // C:\rules\inbox.cleaner.
            strFileName = CheckFileName(strFileName);

            ToFile(strFileName, this, true);

            // Only a path that differs ignoring case is adopted, adding one to the version on top
            // of what the save itself added.
            if (string.Compare(_strFileName, strFileName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                _strFileName = strFileName;
                _intVersion++;
            }
        }

        [XmlIgnore]
        IRuleElement IRuleElement.Parent => null;

        void IRuleRoot.OnValueChanging(IRuleElement sender, string propertyName, object value)
        {
            _intChangeCount++;
            // Actions replayed by the broker during undo or redo are not recorded again, so
            // undoing does not push fresh undo entries.
            if ((_undoEnabled && !_actionUndoBroker.UndoRedo))
            {
                _currentUndoContainer.Push(new UndoElementProperty(sender, propertyName, value));
            }
            OnRuleChanged(Events.RuleChangeAction.Changed, sender);
        }

        void IRuleRoot.OnContainerChange(IItemContainer sender, CollectionChangeAction changeAction, int intPosition)
        {
            if ((_undoEnabled && !_actionUndoBroker.UndoRedo))
            {
                switch (changeAction)
                {
                    case CollectionChangeAction.Add:
                        _currentUndoContainer.Push(new UndoContainerAdd(sender, intPosition));
                        break;

                    case CollectionChangeAction.Remove:
                        _currentUndoContainer.Push(new UndoContainerRemove(sender, intPosition));
                        break;
                }
            }
            // Only Add and Clear reach listeners: Add passes the inserted item read back from its
            // position, Clear passes no item.
            switch(changeAction)
            {
                case CollectionChangeAction.Add:
                    OnRuleChanged(Events.RuleChangeAction.Added, sender, sender[intPosition]);
                    break;

                case CollectionChangeAction.Clear:
                    OnRuleChanged(Events.RuleChangeAction.Removed, sender, null);
                    break;
            }
        }

        void IRuleRoot.OnContainerChange(IItemContainer sender, CollectionChangeAction changeAction, int intPosition, int intOtherIndex)
        {
            if ((_undoEnabled && !_actionUndoBroker.UndoRedo))
            {
                if (changeAction == CollectionChangeAction.MoveTo)
                {
                    _currentUndoContainer.Push(new UndoContainerMove(sender, intPosition, intOtherIndex));
                }
            }
            if (changeAction == CollectionChangeAction.MoveTo)
            {
                OnRuleChanged(Events.RuleChangeAction.Moved, sender, sender[intOtherIndex]);
            }
        }

        public static AutoFiler FromFile(string strFileName)
        {
            AutoFiler rcLoad = null;

            // Reads UTF-8 but lets a byte order mark choose the encoding; a missing or unreadable
            // file throws.
            using (TextReader txtRead = new StreamReader(strFileName, System.Text.Encoding.UTF8, true))
            {
                rcLoad = JSON.DecodeFrom<AutoFiler>(txtRead);
                if (rcLoad != null)
                {
                    rcLoad._strFileName = strFileName;
                    rcLoad._ruleCollection.ResetChanges();
                }
            }

            return (rcLoad);
        }

        public static void ToFile(string strFileName, AutoFiler rcSave, bool bResetChanges)
        {
            using (TextWriter txtWrite = new StreamWriter(strFileName, false, System.Text.Encoding.UTF8))
            {
                JSON.EncodeTo<AutoFiler>(rcSave, txtWrite);
            }

            // Runs only after the writer is disposed, so a write that throws leaves the marker
            // where it was and the set still reads as changed.
            if (bResetChanges)
            {
                rcSave.ResetChangeCount();
                rcSave._actionUndoBroker.UndoStack.SetStorageMarker();
            }
        }

        public static AutoFiler FromString(string strValue)
        {
            AutoFiler rcLoad = null;
            // Null or empty input, or a decode that yields null, falls back to a new empty rule
            // set, so the result is never null.
            if (!string.IsNullOrEmpty(strValue))
            {
                using (TextReader txtRead = new StringReader(strValue))
                {
                    rcLoad = JSON.DecodeFrom<AutoFiler>(txtRead);
                }
            }
            if (rcLoad == null)
            {
                rcLoad = new AutoFiler();
            }

            // A set read from a string is tied to no file, so CanAutoSave is false until SaveAs.
            rcLoad._strFileName = string.Empty;
            rcLoad._ruleCollection.ResetChanges();

            return (rcLoad);
        }

        public static string ToString(AutoFiler rcSave, bool bResetChanges)
        {
            StringBuilder sb = new StringBuilder();

            using (TextWriter txtWrite = new StringWriter(sb))
            {
                JSON.EncodeTo<AutoFiler>(rcSave, txtWrite);
            }

            if (bResetChanges)
            {
                rcSave.ResetChangeCount();
                rcSave._actionUndoBroker.UndoStack.SetStorageMarker();
            }

            return (sb.ToString());
        }

        public static string CheckFileName(string strFileName)
        {
            return (Path.GetDirectoryName(strFileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(strFileName) + ".cleaner");
        }

        #region Util:Methods

        private void ResetChangeCount()
        {
            _intVersion += _ruleCollection.ResetChanges();
        }

        #endregion
    }
}
