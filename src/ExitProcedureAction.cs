/*
 * Procedure step that stops the running procedure: Execute hands its context to the inherited
 * ExitProcedure and returns that response as is.
 */
using System;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Action;
using Ionic.Zip;

namespace Procedures.Action
{
	[Serializable]
	public class ExitProcedureAction : AbstractAction
	{
		public override string Name
		{
			get { return Localize.Me("Exit procedure"); }
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			return ExitProcedure(context);
		}
	}
}
