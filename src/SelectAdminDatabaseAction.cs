/*
 * Interactive client step that switches the administration database to DatabaseName through the
 * workspace command. If the client's list of available databases lacks that name, compared
 * case-insensitively in the current culture, the name is added, the list is sorted and the
 * property gets a new observable collection before the command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using BoardBaseClasses;
using BoardClientLibrary;
using Procedures;

namespace Procedures.Action {
	[Serializable]
	public class SelectAdminDatabaseAction : AbstractInteractiveAction {
		public override string Name {
			get { return string.Empty; }
		}

		protected override void InteractiveStep(ProcedureContext context) {
			if (!BoardContext.Current.AvailableDatabases.Any(x => string.Equals(x, DatabaseName, StringComparison.CurrentCultureIgnoreCase))) {
				var items = new List<string>(BoardContext.Current.AvailableDatabases) {
					DatabaseName
				};
				items.Sort();
				// A new collection is assigned rather than the old one being edited, so the
				// property setter receives the updated list.
				BoardContext.Current.AvailableDatabases = new System.Collections.ObjectModel.ObservableCollection<string>(items);
			}
			WorkspaceCommands.ChangeAdminDb.Execute(new ObjectValueCommandParameter {Value = DatabaseName}, BoardContext.Current.MainWindow);
		}

		protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context) {
			var res = new ProcedureActionResponse {
				NextAction = context.Procedure.NextAction(this)
			};

			return res;
		}
	}
}
