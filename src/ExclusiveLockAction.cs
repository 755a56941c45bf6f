/*
 * A step that calls the server's ExclusiveLock with true for the action's database. It passes
 * along the context, user and procedure description, then returns the next action in the procedure
 * with no server response attached.
 */
using BoardClientLibrary;
using BoardServerInterface;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities.Globalization;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
namespace Procedures.Action
{
    [Serializable]
    public class ExclusiveLockAction : AbstractAction
    {
        public override string Name
        {
            get
            {
                return Localize.Me("Exclusive Lock");
            }
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            BoardServerProcedureInterface.ExclusiveLock(DatabaseName, true, context, context.User, context.Procedure.Description);
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
