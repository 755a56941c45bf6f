using System;
using BoardSharedStructures;
using BoardBaseClasses;
using BoardUtilities;
using System.Runtime.Serialization;

namespace Procedures.Action
{
	/// <summary>
	/// Action that performs a Save Data Entry. 
	/// It is exactly the same as the 'Save Data Entry' command.
	/// </summary>
	[Serializable]
	public class SaveATOAction : AbstractSaveAction, IWebCompatibleAction
	{
        /// <summary>
		/// Gets the Name for the action
		/// </summary>
		public override String Name
		{
            get { return "Save Data Entry"; }
		}

		protected override void InteractiveStep(ProcedureContext context)
		{
            // With no current screen the save is skipped silently, and no failure message is set.
            if (BoardContext.Current.CurrentScreen != null)
            {
                // The ATO container of the context picks which container is saved. The boolean
                // argument is passed as true for every call from this action.
                BoardContext.Current.CurrentScreen.SaveATO(context.ATOContainer, true);
            }
		}

        /// <summary>
        /// The web step
        /// </summary>
        /// <param name="context"></param>
        public void AfterWebExecution(ProcedureContext context, IActionWebWrapper actionWebWrapper)
        {
            // For web execution the next action is pushed onto the call stack, because the base
            // post-interactive step does not run.
            IAction action = context.Procedure.NextAction(this);
            if (action!=null)
                context.CallStack.Push(action);
        }

        public IActionWebWrapper GetWebWrapper(ProcedureContext context)
        {
            return new SaveATOActionWebWrapper(this, context);
        }
	}

    /// <summary>
    /// single step that asks the system to save the data entry changes of the specified container
    /// </summary>
    [DataContract(Namespace = "http://procedures.example/Schemas/")]
    public class SaveATOActionWebWrapper : ActionWebWrapper
    {
        /// <summary>
        /// The container id is private but marked DataMember, so it is still serialized to the
        /// server.
        /// </summary>
        [DataMember]
        private Guid ATOContainer { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public SaveATOActionWebWrapper()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SaveATOActionWebWrapper(SaveATOAction originalAction, ProcedureContext context)
            : base(originalAction)
        {
            this.ATOContainer = context.ATOContainer;
        }
    }
}
