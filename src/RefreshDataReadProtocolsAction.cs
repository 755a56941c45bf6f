/*
 * Interactive step that runs the workspace command to refresh the data read protocols of the
 * procedure's default database on the main window. It then answers the step after it in its group,
 * or null at the group's end.
 */
using System;
using BoardBaseClasses;
using BoardClientLibrary;

namespace Procedures.Action
{
    /// <summary>
    /// Shows the read protocols of the procedure's database again, after reads changed them.
    /// </summary>
    [Serializable]
    public class RefreshDataReadProtocolsAction : AbstractInteractiveAction
    {
        public override string Name
        {
            get { return "Refresh data read protocols"; }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            WorkspaceCommands.RefreshDataReadProtocols.Execute(context.Procedure.DefaultDatabase, BoardContext.Current.MainWindow);
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            return new ProcedureActionResponse { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
