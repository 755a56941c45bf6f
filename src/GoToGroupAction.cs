/*
 * Step that jumps to the procedure group whose ID equals GoToID. With GetBack, the step after this
 * one is pushed first, so it runs once the target group's steps are used up; without it, the run
 * goes on only with what that group and the stack hold.
 */
using System;
using System.Linq;
using BoardUtilities.Globalization;

namespace Procedures.Action
{
    /// <summary>
    /// Step that goes on with another group of the procedure; with GetBack, the steps after it
    /// run once that group ends.
    /// </summary>
    [Serializable]
    public class GoToGroupAction : AbstractAction
    {
        private Guid m_GoToID;
        private bool m_GetBack;

        public Guid GoToID
        {
            get { return m_GoToID; }
            set
            {
                m_GoToID = value;
                NotifyPropertyChanged("GoToID");
            }
        }

        public bool GetBack
        {
            get { return m_GetBack; }
            set
            {
                m_GetBack = value;
                NotifyPropertyChanged("GetBack");
            }
        }

        public override string Name
        {
            get { return Localize.Me("Go to group"); }
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            if (GetBack)
            {
                // Null when this is the last step of its group, in which case there is nothing to
                // come back to.
                IAction returnPoint = context.Procedure.NextAction(this);
                if (returnPoint != null)
                {
                    context.CallStack.Push(returnPoint);
                }
            }
            // No group with that ID gives a null next action, so the runner pushes nothing for it.
            return new ProcedureActionResponse
            {
                NextAction = context.Procedure.AdvancedObservableDataModel.ObservableDataModel.FirstOrDefault(g => g.ID == GoToID)
            };
        }
    }
}
