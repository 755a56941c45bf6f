/*
 * Interactive step that opens a screen by ID. It first switches the current capsule when
 * CapsulePath names another one, then refreshes the screen with the procedure's default database
 * unless DisableRefreshOnOpen is set. Web clients get a screen wrapper, or a capsule wrapper that
 * adds the path; either way the run continues with the next step of the group.
 */
using System;
using System.Runtime.Serialization;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardSharedStructures;

namespace Procedures.Action
{
    /// <summary>
    /// Opens a screen, first opening its capsule when it is not the current one, and refreshes
    /// it unless DisableRefreshOnOpen. Self replaces the current screen's window.
    /// </summary>
    [Serializable]
    public class GoToScreenAction : AbstractInteractiveAction, IWebCompatibleAction
    {
        private string m_CapsulePath;
        private Guid m_GoToScreenID;
        private bool m_Self;
        private bool m_DisableRefreshOnOpen;

        /// <summary>
        /// Empty or null leaves the current capsule in place.
        /// </summary>
        public string CapsulePath
        {
            get { return m_CapsulePath; }
            set
            {
                m_CapsulePath = value;
                NotifyPropertyChanged("CapsulePath");
            }
        }

        public Guid GoToScreenID
        {
            get { return m_GoToScreenID; }
            set
            {
                m_GoToScreenID = value;
                NotifyPropertyChanged("GoToScreenID");
            }
        }

        /// <summary>
        /// Sent to the open-screen command as PreviewValue next to the screen ID.
        /// </summary>
        public bool Self
        {
            get { return m_Self; }
            set
            {
                m_Self = value;
                NotifyPropertyChanged("Self");
            }
        }

        public bool DisableRefreshOnOpen
        {
            get { return m_DisableRefreshOnOpen; }
            set
            {
                m_DisableRefreshOnOpen = value;
                NotifyPropertyChanged("DisableRefreshOnOpen");
            }
        }

        public override string Name
        {
            get { return "Go to screen"; }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            // The capsule is replaced only when a path is given and differs from the current
            // one's, so reopening the same path is skipped. When there is no current capsule, the
            // new one is always set.
            if (!string.IsNullOrEmpty(CapsulePath) && (BoardContext.Current.CurrentCapsule == null || BoardContext.Current.CurrentCapsule.Path != CapsulePath))
            {
                BoardContext.Current.CurrentCapsule = new Capsule { Path = CapsulePath };
            }
            WorkspaceCommands.GoToScreen.Execute(new ObjectValueCommandParameter { Value = GoToScreenID, PreviewValue = Self }, BoardContext.Current.MainWindow);
            if (!DisableRefreshOnOpen)
            {
                // Runs only after GoToScreen, with the procedure's default database.
                WorkspaceCommands.RefreshScreen.Execute(context.Procedure.DefaultDatabase, BoardContext.Current.MainWindow);
            }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            return new ProcedureActionResponse { NextAction = context.Procedure.NextAction(this) };
        }

        /// <summary>
        /// Pushes the following step itself, since this path returns no response for the runner; at
        /// the end of the group nothing is pushed.
        /// </summary>
        public void AfterWebExecution(ProcedureContext context, IActionWebWrapper actionWebWrapper)
        {
            IAction action = context.Procedure.NextAction(this);
            if (action != null)
                context.CallStack.Push(action);
        }

        /// <summary>
        /// A screen of another capsule is reached through the capsule wrapper.
        /// </summary>
        public IActionWebWrapper GetWebWrapper(ProcedureContext context)
        {
            // An empty path or the context's own capsule path needs no capsule switch, so the
            // plain screen wrapper is enough; e.g. CapsulePath "Sales" with context path "Sales"
            // gives a GoToScreenActionWebWrapper.
            if (string.IsNullOrEmpty(CapsulePath) || CapsulePath == context.CapsulePath)
            {
                return new GoToScreenActionWebWrapper(this);
            }
            return new GoToCapsuleActionWebWrapper(this);
        }
    }

    /// <summary>
    /// Web wrapper carrying the screen to open.
    /// </summary>
    [DataContract(Namespace = "http://procedures.example/Schemas/")]
    public class GoToScreenActionWebWrapper : ActionWebWrapper
    {
        [DataMember]
        public Guid ScreenID { get; set; }

        public GoToScreenActionWebWrapper()
        {
        }

        public GoToScreenActionWebWrapper(GoToScreenAction originalAction)
            : base(originalAction)
        {
            // Only the screen ID is copied; Self and DisableRefreshOnOpen are not carried to the
            // web.
            ScreenID = originalAction.GoToScreenID;
        }
    }

    /// <summary>
    /// Web wrapper carrying the screen to open and the capsule that holds it.
    /// </summary>
    [DataContract(Namespace = "http://procedures.example/Schemas/")]
    public class GoToCapsuleActionWebWrapper : GoToScreenActionWebWrapper
    {
        [DataMember]
        public string CapsulePath { get; set; }

        public GoToCapsuleActionWebWrapper()
        {
        }

        public GoToCapsuleActionWebWrapper(GoToScreenAction originalAction)
            : base(originalAction)
        {
            // Adds the capsule path on top of the screen ID set by the base constructor.
            CapsulePath = originalAction.CapsulePath;
        }
    }
}
