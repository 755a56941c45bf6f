// Stand-in for the commands of the WPF client shell, which is not rebuilt here (see README).
// Each command does its part on the client state that BoardContext and this class keep; what a
// user would choose in a window is set beforehand by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using BoardBaseClasses;
using BoardSharedStructures;
using BoardUtilities;
using Procedures;
using Procedures.Action;

namespace BoardClientLibrary
{
    public static class WorkspaceCommands
    {
        /// <summary>
        /// What the user picks in the debug window.
        /// </summary>
        public static ContinueDebugAction DebugChoice { get; set; }

        /// <summary>
        /// The selection the user makes in the select window; null when the user cancels it.
        /// </summary>
        public static ClientFilters SelectWindowChoice { get; set; }

        public static string AdminDatabase { get; private set; }

        public static string DBVerifyMessage { get; private set; }

        public static List<DataReadProtocol> ShownProtocols { get; private set; }

        public static RibbonCommand GenerateExcel { get; } = new RibbonCommand(p => DocumentGeneration.WriteDocument((string)p, "Excel", BoardContext.Current.CurrentScreen));

        public static RibbonCommand GenerateExcelPivot { get; } = new RibbonCommand(p => DocumentGeneration.WriteDocument((string)p, "Excel flattened", BoardContext.Current.CurrentScreen));

        public static RibbonCommand GenerateExcelWithFormulas { get; } = new RibbonCommand(p => DocumentGeneration.WriteDocument((string)p, "Excel with formulas", BoardContext.Current.CurrentScreen));

        public static RibbonCommand Disconnect { get; } = new RibbonCommand(p => BoardContext.Current.IsConnected = false);

        public static RibbonCommand ChangeAdminDb { get; } = new RibbonCommand(p => AdminDatabase = (string)((ObjectValueCommandParameter)p).Value);

        public static RibbonCommand RefreshDBVerify { get; } = new RibbonCommand(p => DBVerifyMessage = (string)p);

        public static RibbonCommand DebugProcedure { get; } = new RibbonCommand(p => ((DebugProcedureCommandsArgs)p).ContinueDebugAction = DebugChoice);

        public static RibbonCommand OpenSelectWindowForProcedures { get; } = new RibbonCommand(p =>
        {
            var args = (ProcedureCommandsArgs)p;
            args.Context.OperationCancelled = SelectWindowChoice == null;
            if (SelectWindowChoice != null)
            {
                ClientFilters.MergeFilters(args.Context.Filters, Cloner.Clone(SelectWindowChoice), ((ISimpleAction)args.CurrentAction).DatabaseName);
            }
        });

        /// <summary>
        /// Opens the screen whose Guid is the parameter's value.
        /// </summary>
        public static RibbonCommand GoToScreen { get; } = new RibbonCommand(p => BoardContext.Current.CurrentScreen = new Screen { Guid = (Guid)((ObjectValueCommandParameter)p).Value });

        /// <summary>
        /// Queries the current screen's selection again on the database given as parameter.
        /// </summary>
        public static RibbonCommand RefreshScreen { get; } = new RibbonCommand(p =>
        {
            Screen screen = BoardContext.Current.CurrentScreen;
            screen.ServerFilters = BoardServerInterface.BoardServerInterface.ExecuteSelection(screen.Filters, (string)p, BoardContext.Current.GetCurrentUsername()).ServerFilters;
        });

        /// <summary>
        /// Shows the read protocols of the database given as parameter again.
        /// </summary>
        public static RibbonCommand RefreshDataReadProtocols { get; } = new RibbonCommand(p => ShownProtocols = BoardServerInterface.BoardServerInterface.Protocols[(string)p].ToList());
    }
}
