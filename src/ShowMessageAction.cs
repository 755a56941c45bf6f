/*
 * Shows the configured message in a message box. When it is a yes/no question, the procedure ends
 * unless the user answers yes; otherwise it goes on to the procedure's next step. InteractiveStep
 * stores the refusal in m_Refused, and PostInteractiveStep reads that flag, so it relies on
 * InteractiveStep having run first on the same instance. For web clients the action is wrapped in
 * ShowMessageActionWebWrapper, and AfterWebExecution pushes the next step onto the context's call
 * stack.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardSharedStructures;

namespace Procedures.Action
{
    /// <summary>
    /// Shows a message to the user; when it asks yes or no, an answer other than yes ends the
    /// procedure. A notification asks nothing.
    /// </summary>
    [Serializable]
    public class ShowMessageAction : AbstractInteractiveAction, IWebCompatibleAction
    {
        private string m_Message;
        private BoardMessageBoxImageEnum m_MessageBoxImage;
        private bool m_YesNoResponse;
        private bool m_ShowAsNotification;
        /// <summary>
        /// Not exposed as a property and raises no notification; it only carries the answer from
        /// InteractiveStep to PostInteractiveStep.
        /// </summary>
        private bool m_Refused;

        public string Message
        {
            get { return m_Message; }
            set
            {
                m_Message = value;
                NotifyPropertyChanged("Message");
            }
        }

        public BoardMessageBoxImageEnum MessageBoxImage
        {
            get { return m_MessageBoxImage; }
            set
            {
                m_MessageBoxImage = value;
                NotifyPropertyChanged("MessageBoxImage");
            }
        }

        public bool YesNoResponse
        {
            get { return m_YesNoResponse; }
            set
            {
                m_YesNoResponse = value;
                NotifyPropertyChanged("YesNoResponse");
            }
        }

        public bool ShowAsNotification
        {
            get { return m_ShowAsNotification; }
            set
            {
                m_ShowAsNotification = value;
                NotifyPropertyChanged("ShowAsNotification");
            }
        }

        public override string Name
        {
            get { return "Show message"; }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            // The notification setting overrides the yes/no setting. For example, YesNoResponse
            // true with ShowAsNotification true gives ask false, so only an OK button is shown.
            bool ask = YesNoResponse && !ShowAsNotification;
            // The image is converted by member name from BoardMessageBoxImageEnum to the WPF
            // MessageBoxImage. A name that MessageBoxImage lacks makes Enum.Parse throw an
            // ArgumentException.
            MessageBoxResult result = BoardMessageBox.Show(Message, Name, ask ? MessageBoxButton.YesNo : MessageBoxButton.OK,
                (MessageBoxImage)Enum.Parse(typeof(MessageBoxImage), MessageBoxImage.ToString()));
            // When ask is false the step is never refused, whatever the box returned. When ask is
            // true, any result but Yes, such as No, counts as a refusal.
            m_Refused = ask && result != MessageBoxResult.Yes;
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            if (m_Refused)
            {
                return ExitProcedure(context);
            }
            return new ProcedureActionResponse { NextAction = context.Procedure.NextAction(this) };
        }

        public void AfterWebExecution(ProcedureContext context, IActionWebWrapper actionWebWrapper)
        {
            // NextAction gives null when there is no step to follow, and then nothing is pushed.
            IAction action = context.Procedure.NextAction(this);
            if (action != null)
                context.CallStack.Push(action);
        }

        public IActionWebWrapper GetWebWrapper(ProcedureContext context)
        {
            return new ShowMessageActionWebWrapper(this);
        }
    }

    /// <summary>
    /// Web wrapper carrying the message to show.
    /// </summary>
    [DataContract(Namespace = "http://procedures.example/Schemas/")]
    public class ShowMessageActionWebWrapper : ActionWebWrapper
    {
        public ShowMessageActionWebWrapper()
        {
        }

        public ShowMessageActionWebWrapper(ShowMessageAction originalAction)
            : base(originalAction)
        {
        }
    }
}
