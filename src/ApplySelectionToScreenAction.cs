using System;
using System.Collections.Generic;
using System.Linq;
using Procedures;
using BoardSharedStructures;
using BoardBaseClasses;
using BoardUtilities;
using BoardUtilities.Globalization;
using System.Runtime.Serialization;

namespace Procedures.Action
{
	/// <summary>
	/// Action that applies the selection to the current screen
	/// </summary>
	[Serializable]
	public class ApplySelectionToScreenAction : AbstractInteractiveAction, IWebCompatibleAction
	{


		/// <summary>
		/// Gets the Name for the action
		/// </summary>
		public override string Name
		{
			get { return "Apply selection to screen"; }
		}

		/// <summary>
		/// The interactive step of this action
		/// </summary>
		/// <param name="context"></param>
		protected override void InteractiveStep(ProcedureContext context)
		{
            
			// When no screen is open, nothing is applied and the step reports failure through
			// StepFailedMessage instead of throwing.
			if (BoardContext.Current.CurrentScreen != null)
			{
				// The procedure filters are cloned so that the screen never shares the same
				// instance with the procedure context.
				ClientFilters filtersToApply = Cloner.Clone(context.Filters);
                // Get the container Level we are going to apply  it to. 
                IATOContainer container = BoardContext.Current.CurrentScreen.PageDesigner;
			    // An empty ATOContainer means no container launched the procedure, so the whole
			    // page designer is used as the container.
			    if (context.ATOContainer != Guid.Empty)
			    {	
					// Get the container that was used to run the procedure.
			        IATOContainer topContainer = Utils.GetAllContainers(BoardContext.Current.CurrentScreen.PageDesigner.Children).OfType<IATOContainer>().FirstOrDefault(i => i.ID == context.ATOContainer);
			        // When the launching container is found on the screen, its tuners are not
			        // kept, and every tuner state is replaced by the procedure selection.
			        if (topContainer!=null)
			            container = null;
			    }

                var allTunerList = new List<ITunerState>();
                // Tuners are kept only from an active container. An empty list means no tuner
                // selection is preserved.
                if (container != null && container.IsActive)
                    allTunerList.AddRange(container.Tuners);

                // The selection comes from the procedure, but pagers and tuners present on the
                // screen are kept where the copy allows it.
                BoardContext.Current.CurrentScreen.Filters = ClientFilters.CopySelectionKeepingPagersAndTunersWhenPossible(filtersToApply, BoardContext.Current.CurrentScreen.PageDesigner.AllChildren.OfType<IPagerControl>(), allTunerList);
                // OriginalSelection must be a separate clone so later changes to Filters do not
                // alter the saved baseline.
                BoardContext.Current.CurrentScreen.OriginalSelection = Cloner.Clone(BoardContext.Current.CurrentScreen.Filters);
				ClientFiltersExtension.ClearActiveCounts(BoardContext.Current.CurrentScreen.Filters);
			}
			else
			{
				StepFailedMessage = Localize.Me("Screen not found to apply selection.");
			}
		}

		/// <summary>
		/// The PostInteractive step of this action
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
		{
			var result = new ProcedureActionResponse();
			result.NextAction = context.Procedure.NextAction(this);
			return result;
		}


        /// <summary>
        /// The web step of this action
        /// </summary>
        /// <param name="context"></param>
        public void AfterWebExecution(ProcedureContext context, IActionWebWrapper actionWebWrapper)
        {
            // On the web path there is no PostInteractiveStep, so the next action is pushed onto
            // the call stack here. A null next action ends the procedure.
            IAction action = context.Procedure.NextAction(this);
            if (action!=null)
                context.CallStack.Push(action);
        }

        public IActionWebWrapper GetWebWrapper(ProcedureContext context)
        {
            return new ApplySelectionToScreenActionWebWrapper(this, context);
        }
	}

    /// <summary>
    /// Web wrapper carrying the selection and the container to which the selection is applied.
    /// </summary>
    [DataContract(Namespace = "http://procedures.example/Schemas/")]
    public class ApplySelectionToScreenActionWebWrapper : ActionWebWrapper
    {
        [DataMember]
        public ClientFilters Filters { get; set; }
        [DataMember]
        public Guid ATOContainer { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ApplySelectionToScreenActionWebWrapper()
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ApplySelectionToScreenActionWebWrapper(ApplySelectionToScreenAction originalAction, ProcedureContext context)
            : base(originalAction)
        {
            // The wrapper holds the context filters by reference, not as a clone.
            this.Filters = context.Filters;
            this.ATOContainer = context.ATOContainer;
        }
    }
}
