/*
 * Clears this step's database from the procedure context's selections, asks the server to run a
 * selection on that database for the procedure's user (as administrator when RunAsAdmin is set),
 * and returns the server's reply with the procedure's next step. RunAsAdmin raises a change
 * notification whenever it is set.
 */
using System;
using BoardServerInterface;
using BoardUtilities.Globalization;

namespace Procedures.Action
{
    /// <summary>
    /// Step that drops every selection of the database from the context.
    /// </summary>
    [Serializable]
    public class ResetToAllAction : AbstractAction
    {
        private bool m_RunAsAdmin;

        public bool RunAsAdmin
        {
            get { return m_RunAsAdmin; }
            set
            {
                m_RunAsAdmin = value;
                NotifyPropertyChanged("RunAsAdmin");
            }
        }

        public override string Name
        {
            get { return Localize.Me("Reset to all"); }
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            // The removal comes first so that the context passed to Selection no longer holds this
            // database's selections; swapping the two steps would hand the server a context that
            // still holds them.
            context.Filters.Selections.Remove(DatabaseName);
            return new ProcedureActionResponse
            {
                ServerResponse = BoardServerProcedureInterface.Selection(context, DatabaseName, context.Procedure.Description, context.User, RunAsAdmin),
                NextAction = context.Procedure.NextAction(this)
            };
        }
    }
}
