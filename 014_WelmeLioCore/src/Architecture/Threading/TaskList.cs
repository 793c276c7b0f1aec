using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.Threading
{
    /// <summary>
    /// The waiting tasks of a ThreadQueue, taken from the front; every push wakes the queue.
    /// </summary>
    public class TaskList<TTask>
    {
        #region Fields
        private readonly object _objSync = new object();
        private readonly LinkedList<TTask> _lstTasks = new LinkedList<TTask>();
        private readonly Action _actPushed;
        #endregion

        internal TaskList(Action actPushed)
        {
            _actPushed = actPushed;
        }

        /// <summary>
        /// Tasks waiting.
        /// </summary>
        public int Count
        {
            get { lock (_objSync) return _lstTasks.Count; }
        }

        /// <summary>
        /// Adds a task at the front (run next) or at the back of the list.
        /// </summary>
        public void Push(TTask task, bool bFront)
        {
            lock (_objSync)
            {
                if (bFront)
                    _lstTasks.AddFirst(task);
                else
                    _lstTasks.AddLast(task);
            }
            _actPushed?.Invoke();
        }

        /// <summary>
        /// Drops every waiting task.
        /// </summary>
        public void Clear()
        {
            lock (_objSync) _lstTasks.Clear();
        }

        /// <summary>
        /// Drops the waiting tasks that match; returns how many were dropped.
        /// </summary>
        public int RemoveAll(Predicate<TTask> predMatch)
        {
            int intRemoved = 0;
            lock (_objSync)
            {
                LinkedListNode<TTask> node = _lstTasks.First;
                while (node != null)
                {
                    LinkedListNode<TTask> nodeNext = node.Next;
                    if (predMatch(node.Value))
                    {
                        _lstTasks.Remove(node);
                        intRemoved++;
                    }
                    node = nodeNext;
                }
            }
            return intRemoved;
        }

        internal bool TryPop(out TTask task)
        {
            lock (_objSync)
            {
                if (_lstTasks.Count == 0)
                {
                    task = default(TTask);
                    return false;
                }
                task = _lstTasks.First.Value;
                _lstTasks.RemoveFirst();
                return true;
            }
        }
    }
}
