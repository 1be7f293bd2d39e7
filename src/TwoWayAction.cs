using System;
using System.Collections.Generic;

namespace TelneMex
{
    /// <summary>
    /// An undoable action: UpDo does the change and records in CommitedActions how to take each part
    /// back; UnDo runs those in reverse order and forgets them.
    /// </summary>
    public abstract class TwoWayAction
    {
        protected readonly List<Action> CommitedActions = new List<Action>();

        public abstract void UpDo();

        public virtual void UnDo()
        {
            for (int i = CommitedActions.Count - 1; i >= 0; i--)
            {
                CommitedActions[i]();
            }
            CommitedActions.Clear();
        }
    }
}
