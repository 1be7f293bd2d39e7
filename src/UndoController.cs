using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace TelneMex
{
    /// <summary>
    /// The undo and redo history. Each step is a list of (undo, redo) pairs; a group collects the pairs
    /// recorded between BeginGroup and FinishGroup into one step. Nothing is recorded while disabled or
    /// while a step is undone or redone.
    /// </summary>
    public class UndoController
    {
        public static readonly UndoController Singleton = new UndoController();

        private readonly List<List<Entry>> _undoSteps = new List<List<Entry>>();
        private readonly List<List<Entry>> _redoSteps = new List<List<Entry>>();
        private List<Entry> _group;
        private int _groupDepth;
        private int _disableCounter;
        private bool _isRunning;
        private List<Entry> _savedStep;

        private struct Entry
        {
            public Action Undo;
            public Action Redo;
        }

        public void Add(UnityAction undo, UnityAction redo)
        {
            Record(() => undo(), () => redo());
        }

        public void ExecuteAction(Action action, Action undo, Action<Exception> onError = null)
        {
            try
            {
                action();
            }
            catch (Exception e) when (onError != null)
            {
                onError(e);
                return;
            }
            Record(undo, action);
        }

        public void Execute(TwoWayAction action)
        {
            action.UpDo();
            Record(action.UnDo, action.UpDo);
        }

        public void BeginGroup()
        {
            if (_groupDepth++ == 0)
            {
                _group = new List<Entry>();
            }
        }

        public void FinishGroup()
        {
            if (_groupDepth == 0 || --_groupDepth > 0)
            {
                return;
            }
            if (_group.Count > 0)
            {
                Push(_group);
            }
            _group = null;
        }

        public void SetEnabled(bool value)
        {
            _disableCounter += value ? -1 : 1;
        }

        /// <summary>
        /// Takes back the last step; while a group is open, the pairs recorded in it so far.
        /// </summary>
        public void Undo()
        {
            if (_groupDepth > 0)
            {
                Run(_group, true);
                _group.Clear();
                return;
            }
            if (_undoSteps.Count == 0)
            {
                return;
            }
            var step = _undoSteps[_undoSteps.Count - 1];
            _undoSteps.RemoveAt(_undoSteps.Count - 1);
            Run(step, true);
            _redoSteps.Add(step);
        }

        public void Redo()
        {
            if (_groupDepth > 0 || _redoSteps.Count == 0)
            {
                return;
            }
            var step = _redoSteps[_redoSteps.Count - 1];
            _redoSteps.RemoveAt(_redoSteps.Count - 1);
            Run(step, false);
            _undoSteps.Add(step);
        }

        public void DidSaveChanges()
        {
            _savedStep = _undoSteps.Count > 0 ? _undoSteps[_undoSteps.Count - 1] : null;
        }

        private void Record(Action undo, Action redo)
        {
            if (_disableCounter > 0 || _isRunning)
            {
                return;
            }
            var entry = new Entry { Undo = undo, Redo = redo };
            if (_groupDepth > 0)
            {
                _group.Add(entry);
            }
            else
            {
                Push(new List<Entry> { entry });
            }
        }

        private void Push(List<Entry> step)
        {
            _undoSteps.Add(step);
            _redoSteps.Clear();
        }

        private void Run(List<Entry> step, bool undo)
        {
            _isRunning = true;
            try
            {
                if (undo)
                {
                    for (int i = step.Count - 1; i >= 0; i--)
                    {
                        step[i].Undo();
                    }
                }
                else
                {
                    foreach (var entry in step)
                    {
                        entry.Redo();
                    }
                }
            }
            finally
            {
                _isRunning = false;
            }
        }
    }
}
