/*
 * Interactive client step that runs the workspace disconnect command against the main window. If
 * the client is still connected afterwards, it warns the user to disconnect manually. After the
 * interactive part, PostInteractiveStep only points the procedure to the next action.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Interfaces;

namespace Procedures.Action {
	[Serializable]
	public class DisconnectAction : AbstractInteractiveAction {
		public override string Name {
			get { return string.Empty; }
		}

		protected override void InteractiveStep(ProcedureContext context) {
			WorkspaceCommands.Disconnect.Execute(true, BoardContext.Current.MainWindow);
			if (BoardContext.Current.IsConnected)
				BoardMessageBox.Show("Unable to disconnect automatically.\r\nPlease disconnect as soon as possible.", "Disconnect Error",
					MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}

		protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context) {
			var res = new ProcedureActionResponse {
				NextAction = context.Procedure.NextAction(this)
			};

			return res;
		}
	}
}
