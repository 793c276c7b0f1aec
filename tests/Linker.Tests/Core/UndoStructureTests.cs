/*
 * Checks the undo structure through a small Rule class whose Name setter pushes an UndoPropertySet
 * holding the old value into whatever container it was given. On each set the setter reads the
 * broker's UndoRedo flag, so a change that undo or redo replays is not recorded again. The facts
 * cover stepping back and forward, the storage marker that tracks the saved position, dropping
 * redo after a new change, and an UndoBatch pushed onto the stack as one step.
 */
using System.Collections.Generic;
using WelmeLio.Core.ActionUndoStructure;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.ActionUndoStructure.UndoAction;
using Xunit;

namespace Linker.Tests.Core
{
    public class UndoStructureTests
    {
        private class Rule
        {
            private readonly ActionUndoBroker _broker;
            private readonly IActionContainer _container;
            private string _name = "start";

            public Rule(ActionUndoBroker broker, IActionContainer container)
            {
                _broker = broker;
                _container = container;
            }

            public List<bool> ReplayFlags { get; } = new List<bool>();

            public string Name
            {
                get => _name;
                set
                {
                    // Logs the flag on every set, including the sets made by undo and redo
                    // themselves, so the fact can see which assignments were replays.
                    ReplayFlags.Add(_broker.UndoRedo);
                    // Only a direct edit is recorded. A set made while the broker replays is
                    // skipped, so undo never pushes onto the stack it is walking.
                    if (!_broker.UndoRedo)
                        _container.Push(new UndoPropertySet(this, nameof(Name), _name));
                    _name = value;
                }
            }
        }

        [Fact]
        public void UndoAndRedoReplayPropertyChangesWithoutRecordingThem()
        {
            ActionUndoBroker broker = new ActionUndoBroker();
            Rule rule = new Rule(broker, broker.UndoStack);
            broker.UndoStack.SetStorageMarker();

            rule.Name = "one";
            rule.Name = "two";
            Assert.False(broker.UndoStack.AtStorageMarker());

            broker.UndoStack.Undo();
            broker.UndoStack.Undo();
            Assert.Equal("start", rule.Name);
            // Two undos from 'two' return to the state at the moment the marker was set, so the
            // stack reports it is at the marker again.
            Assert.True(broker.UndoStack.AtStorageMarker());
            Assert.False(broker.UndoStack.CanUndo());

            broker.UndoStack.Redo();
            Assert.Equal("one", rule.Name);
            // Trace: the two direct sets log false, false; the two undos reset the name and log
            // true, true; the redo logs true once more, five entries in all.
            Assert.Equal(new[] { false, false, true, true, true }, rule.ReplayFlags);
            // The flag is cleared again once the redo returns.
            Assert.False(broker.UndoRedo);
            Assert.True(broker.UndoStack.CanRedo());
        }

        [Fact]
        public void ANewChangeAfterUndoDropsTheRedoAndTheSavedPositionBeyondIt()
        {
            ActionUndoBroker broker = new ActionUndoBroker();
            Rule rule = new Rule(broker, broker.UndoStack);
            rule.Name = "one";
            rule.Name = "two";
            broker.UndoStack.SetStorageMarker();

            broker.UndoStack.Undo();
            // Changing the name after an undo discards the undone 'two' step, so nothing remains
            // to redo.
            rule.Name = "other";
            Assert.False(broker.UndoStack.CanRedo());

            broker.UndoStack.Undo();
            broker.UndoStack.Redo();
            // The marker was set after 'two', and that step is gone, so undoing 'other' and
            // redoing it does not land back on the saved position.
            Assert.False(broker.UndoStack.AtStorageMarker());
        }

        [Fact]
        public void ABatchUndoesLastFirstAsOneStep()
        {
            ActionUndoBroker broker = new ActionUndoBroker();
            UndoBatch batch = new UndoBatch();
            // The rule pushes into the batch rather than the stack, so both changes are gathered
            // first and the batch is then pushed as one entry.
            Rule rule = new Rule(broker, batch);
            rule.Name = "one";
            rule.Name = "two";
            broker.UndoStack.Push(batch);

            // A single undo reverts both changes, 'two' back to 'one' and then 'one' back to
            // 'start'.
            broker.UndoStack.Undo();
            Assert.Equal("start", rule.Name);
            broker.UndoStack.Redo();
            Assert.Equal("two", rule.Name);
        }
    }
}
