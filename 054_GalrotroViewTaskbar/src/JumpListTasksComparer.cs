/*
 * Decides whether a newly built jump list task list differs from the current one, and signals this
 * only by raising JumpListTasksNotEqual; equal lists raise nothing. The lists count as different
 * when either is null, differentView is set, their counts differ, or any pair at the same index
 * fails JumpListTaskTemplate.Equals.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.View.Taskbar
{
    /// <summary>
    /// Compares jumplist tasklists.
    /// </summary>
    internal sealed class JumpListTasksComparer
    {
        #region Events
        /// <summary>
        /// Called if current jumplist tasks are differen from new jumplist tasks.
        /// </summary>
        public event Action JumpListTasksNotEqual;
        #endregion

        #region Public methods
        /// <summary>
        /// Compares two jumplist tasklists.
        /// </summary>
        public void CompareJumpListTaskLists(List<JumpListTaskTemplate> left, List<JumpListTaskTemplate> right,
                                             bool differentView = false)
        {
            if (left == null || right == null || differentView)
            {
                InvokeJumpListTasksNotEqual();
                return;
            }
            
            // A count difference is enough, so the items are not compared.
            if (left.Count != right.Count)
            {
                InvokeJumpListTasksNotEqual();
                return;
            }

            // The comparison is by position: the same tasks in another order count as different,
            // and the event is raised at most once per call.
            for (int i = 0; i < left.Count; i++)
            {
                JumpListTaskTemplate leftItem, rightItem;
                leftItem = left[i];
                rightItem = right[i];

                if(!leftItem.Equals(rightItem))
                {
                    InvokeJumpListTasksNotEqual();
                    return;
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Invokes <see cref="JumpListTasksNotEqual"/>.
        /// </summary>
        private void InvokeJumpListTasksNotEqual()
        {
            if (JumpListTasksNotEqual != null)
                JumpListTasksNotEqual();
        }
        #endregion
    }
}
