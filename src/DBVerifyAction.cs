/*
 * Server-side step that asks the server to verify, and optionally optimize, the step's database,
 * then answers the procedure's next step. When run from the database manager, it puts a manager
 * verify step in front that shows the server's message. The regular next step stays on the call
 * stack, so it runs after that verify step.
 */
using System;
using BoardServerInterface;
using BoardUtilities.Globalization;

namespace Procedures.Action
{
    /// <summary>
    /// Asks the server to verify the database, optionally optimizing it. Started from the
    /// database manager, its result goes on to the manager's verify view.
    /// </summary>
    [Serializable]
    public class DBVerifyAction : AbstractAction
    {
        private bool m_Optimize;
        private bool m_IsRunningFromDBManager;

        public bool Optimize
        {
            get { return m_Optimize; }
            set
            {
                m_Optimize = value;
                NotifyPropertyChanged("Optimize");
            }
        }

        public bool IsRunningFromDBManager
        {
            get { return m_IsRunningFromDBManager; }
            set
            {
                m_IsRunningFromDBManager = value;
                NotifyPropertyChanged("IsRunningFromDBManager");
            }
        }

        public override string Name
        {
            get { return Localize.Me("DB Verify"); }
        }

        public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
        {
            return ProcedureExecutionSide.Server;
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            // NextAction is taken from the procedure's own order first, and the manager case below
            // may replace it.
            var response = new ProcedureActionResponse
            {
                ServerResponse = BoardServerProcedureInterface.DBVerify(context, DatabaseName, context.Procedure.Description, context.User, Optimize),
                NextAction = context.Procedure.NextAction(this)
            };
            if (IsRunningFromDBManager)
            {
                if (response.NextAction != null)
                {
                    // The regular next step goes onto the stack first. The manager verify step is
                    // returned as NextAction, so the runner pushes it above and it runs first; the
                    // run resumes with the regular step once that verify step is done.
                    context.CallStack.Push(response.NextAction);
                }
                response.NextAction = new DBManagerVerifyAction { DatabaseName = DatabaseName, VerifyMessage = response.ServerResponse.Message };
            }
            return response;
        }
    }
}
