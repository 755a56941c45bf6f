using BoardBaseClasses;
using BoardClientLibrary;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities;
using BoardUtilities.Globalization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;

namespace Procedures.Action
{
    /// <summary>
    /// Azione sincronism che consente di esportare la schermata corrente all'interno di un
    /// file di Excel.
    /// </summary>
    [Serializable]
    public class ExcelExportAction : AbstractExportAction
    {
        public override string Name
        {
            get
            {
                return "Export screen to Excel";
            }
        }

        /// <summary>
        /// Unlike the other screen exports, this one passes FilePath straight to a window command
        /// and does not override a screen path.
        /// </summary>
        protected override void InteractiveStep(ProcedureContext context)
        {
            if (BoardContext.Current.CurrentScreen != null)
            {
                WorkspaceCommands.GenerateExcel.Execute(FilePath, BoardContext.Current.MainWindow);
            }
            // The step is marked complete as soon as the command returns, or at once with no
            // current screen to export.
            OperationCompleted = true;
        }

        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override PrintType PrintType
        {
            get { return PrintType.Excel; }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
