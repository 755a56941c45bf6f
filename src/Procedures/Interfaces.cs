using System;

namespace Procedures
{
    /// <summary>
    /// An item of a procedure's call stack: a group or a step.
    /// </summary>
    public interface IAction
    {
        Guid ID { get; }

        bool IsDisabled { get; }

        bool IsBreakpointEnabled { get; set; }

        /// <summary>
        /// True for an item that a Clear of the call stack keeps.
        /// </summary>
        bool UnclearableAction { get; }
    }

    /// <summary>
    /// A step that runs on its own.
    /// </summary>
    public interface ISimpleAction : IAction
    {
        string Name { get; }

        string DatabaseName { get; set; }

        /// <summary>
        /// The user the step is run for, when not the one running the procedure.
        /// </summary>
        string DelegatedUser { get; }

        ProcedureActionResponse Execute(ProcedureContext context);
    }

    /// <summary>
    /// A step that goes on working after its interactive part; the run waits for it.
    /// </summary>
    public interface ISyncronizedAction
    {
        bool OperationCompleted { get; }
    }

    /// <summary>
    /// A step that a web client can run from its wrapper.
    /// </summary>
    public interface IWebCompatibleAction
    {
        IActionWebWrapper GetWebWrapper(ProcedureContext context);

        void AfterWebExecution(ProcedureContext context, IActionWebWrapper actionWebWrapper);
    }

    public interface IActionWebWrapper
    {
    }
}
