/*
 * Interactive client step that exports the current screen to an Excel file in flattened mode by
 * running the workspace pivot command with the configured FilePath. The export runs only when a
 * screen is open, but OperationCompleted is set either way, so a procedure with no open screen
 * moves on without producing a file.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Interfaces;
using System.ComponentModel;

namespace Procedures.Action {
	[Serializable]
	public class ExcelFlattenedExportAction : AbstractExportAction {
		public override string Name {
			get { return "Export screen to Excel in Flattened Mode"; }
		}

		protected override void InteractiveStep(ProcedureContext context) {
			if (BoardContext.Current.CurrentScreen != null) {
				WorkspaceCommands.GenerateExcelPivot.Execute(FilePath, BoardContext.Current.MainWindow);
			}
			OperationCompleted = true;
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		public override PrintType PrintType {
			get { return PrintType.ExcelFlattened; }
		}

		protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context) {

			var res = new ProcedureActionResponse {
				NextAction = context.Procedure.NextAction(this)
			};

			return res;
		}
	}
}
