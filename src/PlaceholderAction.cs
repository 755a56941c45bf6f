using System;
using BoardUtilities.Globalization;

namespace Procedures.Action
{
    /// <summary>
    /// Step that does nothing but move on; keeps a restarted procedure's stack from being empty.
    /// </summary>
    [Serializable]
    public class PlaceholderAction : AbstractAction
    {
        public override string Name
        {
            get { return Localize.Me("Placeholder"); }
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            return new ProcedureActionResponse { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
