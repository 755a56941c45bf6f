/*
 * Server-side step that runs a FastTrack configuration against DatabaseName through the board
 * server, together with the configured file name, and returns the server reply with the next
 * action. Configuration and FileName both carry SkipChangeTracking.
 */
using System;
using System.ComponentModel;
using Procedures;
using Procedures.Interfaces;
using BoardBaseClasses;
using BoardServerInterface;
using BoardUtilities;
using System.Xml.Serialization;
using BoardSharedStructures.FastTrack;

namespace Procedures.Action {
	[Serializable]
	public class RunFastTrackAction : AbstractAction {
		public override ProcedureExecutionSide GetProcedureExecutionSide() {
			return ProcedureExecutionSide.Server;
		}

		[SkipChangeTracking]
		public FastTrackConfiguration Configuration {
			get;
			set;
		}

		[SkipChangeTracking]
		public string FileName { get; set; }

		

		public override string Name {
			get { return "Run FastTrack"; }
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {

			var response = new ProcedureActionResponse {
				NextAction = context.Procedure.NextAction(this),
				ServerResponse =
					BoardServerProcedureInterface.RunFastTrack(context, context.Procedure.Description, context.User, DatabaseName, Configuration, FileName)
			};
			return response;
		}
	}
}
