/*
 * Holds the shared settings of a broadcast step (target screen, data view, address block, output
 * path, message body) and performs the common first half of running it. InteractiveStep checks the
 * license and each required setting, collecting every problem into one message in
 * StepFailedMessage. Only when none fail does it open the configured screen through the GoToScreen
 * command. Derived actions call it and continue only if StepFailedMessage is still null, and
 * PostInteractiveStep then hands control to the procedure's next action.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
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
    /// Base action that loads the screen to broadcast.
    /// </summary>
    [Serializable]
    public abstract class BroadcastingAction : AbstractInteractiveAction, ISyncronizedAction
    {
        #region fields
        private String _messageBody = String.Empty;
        private bool m_OperationCompleted = false;
        private String m_filePath;
        private Guid _screenGuid;
        private Guid _SelectedDataViewID;
        private Guid _SelectedDWEmailBlockID;
        #endregion

        #region properties
        /// <summary>
        /// Excluded from XML serialization and hidden from the designer, so it is a runtime flag
        /// only; its setter still raises a change notification like the other properties.
        /// </summary>
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool OperationCompleted
        {
            get
            {
                return this.m_OperationCompleted;
            }
            set
            {
                m_OperationCompleted = value;
                this.NotifyPropertyChanged("OperationCompleted");
            }
        }
        /// <summary>
        /// Gets the Name for the action
        /// </summary>
        public override String Name
        {
            get { return "Broadcasting"; }
        }
        public String FilePath
        {
            get { return m_filePath; }
            set
            {
                m_filePath = value;
                this.NotifyPropertyChanged("FilePath");
            }
        }
        /// <summary>
        /// Gets or sets the file type to print
        /// </summary>
        public PrintType FileType
        {
            // Always reports Broadcast; the setter discards the assigned value and only raises the
            // change notification.
            get { return PrintType.Broadcast; }
            set
            {
                this.NotifyPropertyChanged("FileType");
            }
        }
        public Guid GoToScreenID
        {
            get { return _screenGuid; }
            set
            {
                _screenGuid = value;
                this.NotifyPropertyChanged("GoToScreenID");
            }
        }
        public String MessageBody
        {
            get { return _messageBody; }
            set
            {
                _messageBody = value;
                this.NotifyPropertyChanged("MessageBody");
            }
        }
        public Guid SelectedDataViewID
        {
            get { return _SelectedDataViewID; }
            set
            {
                _SelectedDataViewID = value;
                this.NotifyPropertyChanged("SelectedDataViewID");
            }
        }

        public Guid SelectedDWEmailBlockID
        {
            get { return _SelectedDWEmailBlockID; }
            set
            {
                _SelectedDWEmailBlockID = value;
                this.NotifyPropertyChanged("SelectedDWEmailBlockID");
            }
        }
        #endregion

        protected override void InteractiveStep(ProcedureContext context)
        {
            // Errors are appended rather than reported one at a time, so a step missing both the
            // screen and the path reports both lines in a single message.
            string errors = "";
            if (BoardContext.Current.IsBroadcastingEnabled == false)
            {
                errors += Localize.Me("The current license does not allow to do broadcasting.\r\n");
            }
            // Reads the same field that GoToScreenID exposes, so this checks the screen that is
            // opened below.
            if (this._screenGuid == Guid.Empty)
            {
                errors += Localize.Me("The broadcasting procedure step did not specify the Screen.\r\n");
            }
            if (this.SelectedDataViewID == Guid.Empty)
            {
                errors += Localize.Me("The broadcasting procedure step did not specify the DataView.\r\n");
            }
            if (this.SelectedDWEmailBlockID == Guid.Empty)
            {
                errors += Localize.Me("The broadcasting procedure step did not specify the DataView block for the address.\r\n");
            }
            if (string.IsNullOrEmpty(this.FilePath))
            {
                errors += Localize.Me("The broadcasting procedure step did not specify the path.\r\n");
            }
            // Setting StepFailedMessage and returning before any screen is loaded is what the
            // derived broadcast actions test for to skip document generation.
            if (!string.IsNullOrEmpty(errors))
            {
                StepFailedMessage = errors;
                return;
            }

            // Load the screen (GoToScreenCommand).
            ObjectValueCommandParameter parameter = new ObjectValueCommandParameter();
            // The screen is loaded through the workspace GoToScreen command, targeted at the main
            // window; the derived actions pass BoardContext.Current.CurrentScreen to document
            // generation right after this returns.
            parameter.PreviewValue = true;
            parameter.Value = this.GoToScreenID;
            WorkspaceCommands.GoToScreen.Execute(parameter, BoardContext.Current.MainWindow);
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            // Control moves to the procedure's next action whether or not the interactive step set
            // a failure message.
            ProcedureActionResponse par = new ProcedureActionResponse();
            par.NextAction = context.Procedure.NextAction(this);
            return par;
        }

    }



}
