using System;
using System.Threading;
using BoardBaseClasses;

namespace Procedures.Action
{
    /// <summary>
    /// Base class for the save procedure actions
    /// </summary>
    [Serializable]
    public abstract class AbstractSaveAction : AbstractInteractiveAction
    {
        /// <summary>
        /// Override for the Post Interactive step to make sure that any pending entry is saved
        /// </summary>
        /// <param name="context">The current context</param>
        /// <returns>The Post Interactive response</returns>
        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            // Waits until every running data entry has finished, so the next action never starts
            // while an entry is still pending. It polls every 500 ms with no timeout, so a counter
            // that stays non-zero blocks this thread indefinitely.
            while (BoardContext.Current.RunningDataEntries!=0)
            {
                Thread.Sleep(500);
            }
            var result = new ProcedureActionResponse();
            result.NextAction = context.Procedure.NextAction(this);
            return result;
        }

        /// <summary>
        /// Protected constructor to prevent instantiation
        /// </summary>
        protected AbstractSaveAction()
        {
        }
    }
}
