/*
 * Server-side procedure step that asks the board server to run a crawler scan on the action's
 * database and then hands control to the next action. The WaitForJoin flag is true by default and
 * is passed to the server call unchanged.
 */
using System;
using System.ComponentModel;
using Procedures;
using Procedures.Interfaces;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities.Globalization;

namespace Procedures.Action {
	[Serializable]
	public class CrawlerScanAction : AbstractAction {
		private bool _waitForJoin = true;

		[DefaultValue(true)]
		public bool WaitForJoin {
			get {
				return _waitForJoin;
			}
			set {
				_waitForJoin = value;
				NotifyPropertyChanged("WaitForJoin");
			}
		}

		public override string Name {
			get {
				return Localize.Me("Crawler scan");
			}
		}

		public sealed override ProcedureExecutionSide GetProcedureExecutionSide() {
			return ProcedureExecutionSide.Server;
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {
			// The scan call's result is not kept; the response carries only the next action.
			BoardServerProcedureInterface.CrawlerScan(context, DatabaseName, context.Procedure.Description, context.User, WaitForJoin);

			var res = new ProcedureActionResponse {
				NextAction = context.Procedure.NextAction(this)
			};

			return res;
		}
	}
}
