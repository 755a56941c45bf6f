/*
 * Discards the unsaved data entry of the current screen for the container stored in the procedure
 * context, either directly or, for web execution, through a wrapper that carries that container
 * ID. In both paths control then moves to the procedure's next action.
 */
using System;
using BoardSharedStructures;
using BoardBaseClasses;
using BoardUtilities;
using System.Runtime.Serialization;

namespace Procedures.Action
{
	/// <summary>
	/// Action that removes all unsaved changes at the screen level
	/// </summary>
	[Serializable]
	public class UndoATOAction : AbstractInteractiveAction, IWebCompatibleAction
	{
        /// <summary>
		/// Gets the Name for the action
		/// </summary>
		public override String Name
		{
			get { return "Undo Data Entry"; }
        }
        protected override void InteractiveStep(ProcedureContext context)
        {
            // With no current screen nothing is undone and no StepFailedMessage is set, so the
            // procedure continues as if the undo had succeeded.
            if (BoardContext.Current.CurrentScreen != null)
            {
                BoardContext.Current.CurrentScreen.UndoATO(context.ATOContainer);
            }
        }


        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            var result = new ProcedureActionResponse();
            result.NextAction = context.Procedure.NextAction(this);
            return result;
        }

        public override bool SaveContextAfterExecution
        {
            get
            {
                return false;
            }
        }
        public void AfterWebExecution(ProcedureContext context, IActionWebWrapper actionWebWrapper)
        {
            IAction action = context.Procedure.NextAction(this);
            // On the web path the next action is pushed onto the call stack instead of being
            // returned; at the end of the procedure nothing is pushed.
            if (action != null) context.CallStack.Push(action);
        }

        public IActionWebWrapper GetWebWrapper(ProcedureContext context)
        {
            return new UndoATOActionWebWrapper(this, context);
        }
    }

    /// <summary>
    /// single step that asks the server to undo the unsaved changes
    /// </summary>
    [DataContract(Namespace = "http://procedures.example/Schemas/")]
    public class UndoATOActionWebWrapper : ActionWebWrapper
    {
        /// <summary>
        /// Private yet marked as a data member, so the container ID is serialized with the wrapper
        /// while staying unreadable to other code.
        /// </summary>
        [DataMember]
        private Guid ATOContainer { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public UndoATOActionWebWrapper()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public UndoATOActionWebWrapper(UndoATOAction originalAction, ProcedureContext context)
            : base(originalAction)
        {
            this.ATOContainer = context.ATOContainer;
    }
}
}
