/*
 * Interactive step that refreshes the current screen with the procedure's default database, then
 * continues with the next step of its group. For web clients it supplies a wrapper carrying
 * nothing beyond its base, and after the web run it pushes the next step itself.
 */
using System;
using System.Runtime.Serialization;
using BoardBaseClasses;
using BoardClientLibrary;

namespace Procedures.Action
{
    /// <summary>
    /// Refreshes the current screen with the procedure's database.
    /// </summary>
    [Serializable]
    public class RefreshScreenAction : AbstractInteractiveAction, IWebCompatibleAction
    {
        public override string Name
        {
            get { return "Refresh screen"; }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            // With no screen open the refresh is skipped, and the step still moves on.
            if (BoardContext.Current.CurrentScreen != null)
            {
                WorkspaceCommands.RefreshScreen.Execute(context.Procedure.DefaultDatabase, BoardContext.Current.MainWindow);
            }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            return new ProcedureActionResponse { NextAction = context.Procedure.NextAction(this) };
        }

        public void AfterWebExecution(ProcedureContext context, IActionWebWrapper actionWebWrapper)
        {
            // Null at the end of the group, in which case nothing is pushed and the run goes on
            // with what is already on the stack.
            IAction action = context.Procedure.NextAction(this);
            if (action != null)
                context.CallStack.Push(action);
        }

        public IActionWebWrapper GetWebWrapper(ProcedureContext context)
        {
            return new RefreshScreenActionWebWrapper(this);
        }
    }

    /// <summary>
    /// Web wrapper of the screen refresh.
    /// </summary>
    [DataContract(Namespace = "http://procedures.example/Schemas/")]
    public class RefreshScreenActionWebWrapper : ActionWebWrapper
    {
        public RefreshScreenActionWebWrapper()
        {
        }

        public RefreshScreenActionWebWrapper(RefreshScreenAction originalAction)
            : base(originalAction)
        {
        }
    }
}
