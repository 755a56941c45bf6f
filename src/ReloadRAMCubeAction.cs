/*
 * A step named for reloading RAM cubes. Its Execute makes no other call and only returns the next
 * action in the procedure, so running it just moves the procedure past it.
 */
using BoardClientLibrary;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities.Globalization;
using System;

namespace Procedures.Action
{
    [Serializable]
    public class ReloadRAMCubeAction : AbstractAction
    {
        public override string Name
        {
            get
            {
                return Localize.Me("Reload RAM Cubes");
            }
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
