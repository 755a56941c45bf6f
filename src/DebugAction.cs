/*
 * Acts as a breakpoint step in a procedure. InteractiveStep opens a debug window through a
 * workspace command, and that command writes the user's choice back into a shared
 * DebugProcedureCommandsArgs object. The choice is then copied into ContinueDebugAction.
 * PostInteractiveStep acts on that stored choice, so the two steps must run in that order. It
 * either clears the call stack or arms a breakpoint on the action after the one on top of the
 * stack.
 */
using BoardBaseClasses;
using BoardClientLibrary;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities.Globalization;
using System;
using System.Windows;

namespace Procedures.Action
{
    /// <summary>
    /// Carries the context and the current action to the debug command, and brings the user's
    /// ContinueDebugAction choice back in the same object.
    /// </summary>
    public class DebugProcedureCommandsArgs : ProcedureCommandsArgs
    {
        public ContinueDebugAction ContinueDebugAction { get; set; }

    }

    [Serializable]
    public class DebugAction : AbstractInteractiveAction
    {       
        private ContinueDebugAction m_ContinueDebugAction;

        public ContinueDebugAction ContinueDebugAction
        {
            get
            {
                return m_ContinueDebugAction;
            }

            set
            {
                m_ContinueDebugAction = value;
                NotifyPropertyChanged("ContinueDebugAction");
            }
        }       

        protected override void InteractiveStep(ProcedureContext context)
        {
            // A Task procedure needs at least a Server licence and a DBUpdate procedure at least a
            // LocalDatabase licence. Without it the window is skipped and the choice is forced to
            // Continue, so the procedure runs on.
            if ((context.Procedure.ProcedureType == ProcedureType.Task && !LicenseUtils.IsAtLeast(LicenseType.Server))
                || (context.Procedure.ProcedureType == ProcedureType.DBUpdate && !LicenseUtils.IsAtLeast(LicenseType.LocalDatabase)))
            {
                ContinueDebugAction = Action.ContinueDebugAction.Continue;
                return;
            }

            DebugProcedureCommandsArgs pca = new DebugProcedureCommandsArgs() { Context = context, CurrentAction = this };
            WorkspaceCommands.DebugProcedure.Execute(pca, BoardContext.Current.MainWindow);

            // Copies whatever the command left in the args; if the command never set it, the
            // enum's default value is stored.
            this.ContinueDebugAction = pca.ContinueDebugAction;
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            ProcedureActionResponse response = new ProcedureActionResponse();

            if (this.ContinueDebugAction == ContinueDebugAction.Stop)
            {
                // Stop empties the whole call stack of the context.
                context.CallStack.Clear();
            }
            else if (this.ContinueDebugAction == ContinueDebugAction.NextStep)
            {
                // NextStep arms a breakpoint on the action that follows the one on top of the call
                // stack, so execution pauses again there. With an empty stack, or no following
                // action, nothing is armed. Any other choice, such as Continue, changes nothing.
                if (context.CallStack.Count > 0)
                {
                    IAction foundAction = context.Procedure.NextAction(context.CallStack.Peek());
                    if (foundAction != null)
                    {
                        foundAction.IsBreakpointEnabled = true;
                    }
                }
            }

            // NextAction is left unset in this response.
            return response;
        }

        public override bool SaveContextAfterExecution
        {
            get
            {
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return "Debug";
            }
        }
    }
}
