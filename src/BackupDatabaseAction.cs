/*
 * A server-side procedure action that backs up its DatabaseName. Execute passes the database, the
 * procedure's description and the context user to the server's backup call, then pairs the
 * server's answer with the action the procedure gives as following this one.
 */
using System;
using BoardServerInterface;
using BoardUtilities.Globalization;

namespace Procedures.Action
{
    [Serializable]
    public class BackupDatabaseAction : AbstractAction
    {

        public override string Name
        {
            get { return Localize.Me("Backup database"); }
        }

        public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
        {
            return ProcedureExecutionSide.Server;
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            return new ProcedureActionResponse
            {
                ServerResponse = BoardServerProcedureInterface.BackupDatabase(context, DatabaseName, context.Procedure.Description, context.User),
                NextAction = context.Procedure.NextAction(this)
            };
        }
    }
}
