/*
 * Three broadcast actions that differ only in their output: a Word document, an Excel workbook, or
 * an Excel workbook with the final argument to BroadcastExcel set to true. Each checks that the
 * matching Office application is installed, runs the shared validation and screen loading of the
 * base class, and calls DocumentGeneration only when neither step set StepFailedMessage.
 */
using System;
using Procedures;
using BoardSharedStructures;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardUtilities;
using BoardUtilities.Globalization;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using BoardServerInterface;
using System.Windows;

namespace Procedures.Action
{
    /// <summary>
    /// Action that performs Broadcast
    /// </summary>
    public class BroadcastingActionWord : BroadcastingAction
    {
        protected override void InteractiveStep(ProcedureContext context)
        {
            OfficeVersion wordVersion = ReportingUtilities.FindOfficeVersion(OfficeApplication.Word);
            // Both None and Unknown count as not installed, so the step fails before the base
            // class validates any setting or loads a screen.
            if (wordVersion == OfficeVersion.None || wordVersion == OfficeVersion.Unknown)
            {
                StepFailedMessage = Localize.Me("Error running Broadcast action. You must install the MS Word in order to use this functionality.");
                return;
            }
            base.InteractiveStep(context);
            // A null message means the base validation passed and the screen was loaded; the
            // action passes itself along with its settings to document generation.
            if (StepFailedMessage == null)
            {
                DocumentGeneration.BroadcastWord(BoardContext.Current.CurrentScreen, FilePath, this.SelectedDataViewID, this.SelectedDWEmailBlockID, this, this.MessageBody);
            }
        }

    }



    /// <summary>
    /// Action that performs Broadcast
    /// </summary>
    public class BroadcastingActionExcel : BroadcastingAction
    {
        protected override void InteractiveStep(ProcedureContext context)
        {
            OfficeVersion excelVersion = ReportingUtilities.FindOfficeVersion(OfficeApplication.Excel);
            if (excelVersion == OfficeVersion.None || excelVersion == OfficeVersion.Unknown)
            {
                StepFailedMessage = Localize.Me("Error running Broadcast action. You must install the MS Excel in order to use this functionality.");
                return;
            }
            base.InteractiveStep(context);
            if (StepFailedMessage == null)
            {
                // Passes false as the last argument; BroadcastingActionExcelWithFormula makes the
                // same call with true.
                DocumentGeneration.BroadcastExcel(BoardContext.Current.CurrentScreen, FilePath, this.SelectedDataViewID, this.SelectedDWEmailBlockID, this, this.MessageBody, false);
            }
        }

    }

    /// <summary>
    /// Action that performs Broadcast
    /// </summary>
    public class BroadcastingActionExcelWithFormula : BroadcastingAction
    {
        protected override void InteractiveStep(ProcedureContext context)
        {
            OfficeVersion excelVersion = ReportingUtilities.FindOfficeVersion(OfficeApplication.Excel);
            // Same Excel installation check as BroadcastingActionExcel, so both Excel variants
            // fail with the same message.
            if (excelVersion == OfficeVersion.None || excelVersion == OfficeVersion.Unknown)
            {
                StepFailedMessage = Localize.Me("Error running Broadcast action. You must install the MS Excel in order to use this functionality.");
                return;
            }
            base.InteractiveStep(context);
            if (StepFailedMessage == null)
            {
                DocumentGeneration.BroadcastExcel(BoardContext.Current.CurrentScreen, FilePath, this.SelectedDataViewID, this.SelectedDWEmailBlockID, this, this.MessageBody, true);
            }
        }

    }
}
