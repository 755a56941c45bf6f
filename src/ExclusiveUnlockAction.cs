/*
 * A step that makes the same server ExclusiveLock call as the lock step, but with false as the
 * second argument. It passes the action's database, context, user and procedure description, then
 * returns the next action in the procedure.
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
    public class ExclusiveUnlockAction : AbstractAction
    {
        public override string Name
        {
            get
            {
                return Localize.Me("Exclusive Unlock");
            }
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            BoardServerProcedureInterface.ExclusiveLock(DatabaseName, false, context, context.User, context.Procedure.Description);
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
