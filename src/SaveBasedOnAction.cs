using System;
using BoardSharedStructures;
using BoardBaseClasses;
using BoardUtilities;
using GalaSoft.MvvmLight.Messaging;
using ViewModelUtils;

namespace Procedures.Action
{
	/// <summary>
	/// Action that performs a pattern based allocation on the current screen.
	/// </summary>
	[Serializable]
	public class SaveBasedOnAction : AbstractSaveAction
	{        
		/// <summary>
		/// Gets the Name for the action
		/// </summary>
		public override String Name
		{
			get { return "Pattern based allocation"; }
		}
        protected override void InteractiveStep(ProcedureContext context)
        {
            // The allocation is only requested through the messenger. The base PostInteractiveStep
            // then waits for RunningDataEntries to reach zero before continuing.
            Messenger.Default.Send(new PerformDataEntryBasedOnDXMessage());  
         }         
	}
}
