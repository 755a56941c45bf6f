/*
 * Client-side step that sets the crawler status to yellow in the current board context and returns
 * the next action. Its context is not saved after execution, and Execute makes no server call.
 */
using System;
using System.ComponentModel;
using Procedures;
using Procedures.Interfaces;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities.Globalization;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardUtilities;

namespace Procedures.Action {
	[Serializable]
	public class PostCrawlerScanAction : AbstractAction {
		public override string Name {
			get {
				return Localize.Me("");
			}
		}

		public sealed override ProcedureExecutionSide GetProcedureExecutionSide() {
			return ProcedureExecutionSide.Client;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		public override bool SaveContextAfterExecution {
			get { return false; }
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {
			var res = new ProcedureActionResponse {
				NextAction = context.Procedure.NextAction(this)
			};

			// Only the client-side status indicator changes; the procedure filters are left as
			// they are.
			BoardContext.Current.CrawlerStatus = CrawlerStatusEnum.Yellow;

			return res;
		}
	}
}
