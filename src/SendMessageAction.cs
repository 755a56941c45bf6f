/*
 * Publishes its configured message through the MVVM Light default messenger, then returns only the
 * procedure's next step, with no server reply. The step is fixed to run on the client side, and
 * the sealed override keeps subclasses from changing that.
 */
using System;
using BoardUtilities.Globalization;
using GalaSoft.MvvmLight.Messaging;
using ViewModelUtils;

namespace Procedures.Action
{
    /// <summary>
    /// Sends its message to the client's recipients of that message.
    /// </summary>
    [Serializable]
    public class SendMessageAction : AbstractAction
    {
        private ProcedureStepAddressedMessage m_Message;

        public ProcedureStepAddressedMessage Message
        {
            get { return m_Message; }
            set
            {
                m_Message = value;
                NotifyPropertyChanged("Message");
            }
        }

        public override string Name
        {
            get { return Localize.Me("Send message"); }
        }

        public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
        {
            return ProcedureExecutionSide.Client;
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            // The message type is taken from the property's declared type, so the messenger
            // delivers it to recipients registered for ProcedureStepAddressedMessage.
            Messenger.Default.Send(Message);
            return new ProcedureActionResponse { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
