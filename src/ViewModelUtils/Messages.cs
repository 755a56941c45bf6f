using System;

namespace ViewModelUtils
{
    /// <summary>
    /// Tells the view model that sent a procedure that the procedure reached this step.
    /// </summary>
    public class ProcedureStepAddressedMessage
    {
        public Guid SenderID { get; set; }
    }

    /// <summary>
    /// Asks the current screen to allocate its data entry on the pattern of its data.
    /// </summary>
    public class PerformDataEntryBasedOnDXMessage
    {
    }
}
