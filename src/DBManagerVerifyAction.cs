/*
 * Runs the workspace's RefreshDBVerify command against the main window as an interactive procedure
 * step, handing it VerifyMessage as the command parameter. After the command returns, the
 * post-step only names the action that follows this one in the procedure. The step reports that
 * the procedure context does not need saving after it runs.
 */
using BoardBaseClasses;
using BoardClientLibrary;
using BoardSharedStructures;
using BoardUtilities.Globalization;
using Procedures.Interfaces;
using System;
using System.Xml.Serialization;
using System.Windows;

namespace Procedures.Action
{
    [Serializable]
    public class DBManagerVerifyAction : AbstractInteractiveAction
    {
        /// <summary>
        /// Backing field for VerifyMessage; it stays null until something assigns it.
        /// </summary>
        private string m_VerifyMessage;

        public override string Name
        {
            get
            {
                return "DB Verify Refresh";              
            }
        }

        public override bool SaveContextAfterExecution
        {
            get
            {
                return false;
            }
        }
        public string VerifyMessage
        {
            get
            {
                return m_VerifyMessage;
            }

            set
            {
                m_VerifyMessage = value;
                NotifyPropertyChanged("VerifyMessage");
            }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            // VerifyMessage goes to the command exactly as stored, including null or empty, and is
            // not checked here.
            WorkspaceCommands.RefreshDBVerify.Execute(VerifyMessage, BoardContext.Current.MainWindow);
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            // No ServerResponse is set, so the response does nothing but move the procedure on.
            ProcedureActionResponse response = new ProcedureActionResponse()
            {
                NextAction = context.Procedure.NextAction(this)
            };

            return response; 

        }
    }
}
