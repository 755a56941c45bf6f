using System;
using System.Linq;
using BoardBaseClasses;
using BoardSharedStructures;
using Procedures.Action;

namespace Procedures
{
    /// <summary>
    /// Runs a procedure: takes the top of the call stack, runs it and pushes the step it answers,
    /// until the stack is empty. A group gives its first step, a disabled step its next one, and
    /// a step with a breakpoint is preceded once by a debug step.
    /// </summary>
    public abstract class AbstractProcedureRunner
    {
        IAction m_LastBreakpoint;

        protected AbstractProcedureRunner(Procedure procedure)
        {
            Context = new ProcedureContext { Procedure = procedure };
        }

        public ProcedureContext Context { get; set; }

        public bool IsInitialized { get; private set; }

        public void Run()
        {
            IsInitialized = true;
            while (Context.CallStack.Count > 0)
            {
                IAction action = Context.CallStack.Pop();
                if (action is ActionsGroup || action.IsDisabled)
                {
                    Push(Context.Procedure.NextAction(action));
                    continue;
                }
                if (action.IsBreakpointEnabled && !ReferenceEquals(action, m_LastBreakpoint))
                {
                    m_LastBreakpoint = action;
                    Context.CallStack.Push(action);
                    action = new DebugAction { DatabaseName = Context.Procedure.DefaultDatabase };
                }
                Push(((ISimpleAction)action).Execute(Context)?.NextAction);
            }
        }

        void Push(IAction action)
        {
            if (action != null)
            {
                Context.CallStack.Push(action);
            }
        }
    }

    public class ServerProcedureRunner : AbstractProcedureRunner
    {
        public ServerProcedureRunner(Procedure procedure) : base(procedure)
        {
        }
    }

    public class ClientProcedureRunner : AbstractProcedureRunner
    {
        public ClientProcedureRunner(Procedure procedure) : base(procedure)
        {
        }

        /// <summary>
        /// Runs the procedure's first group for the current user, with the given filters and
        /// container. With sendToDelegatedUser, the procedure is sent through the server to the
        /// user its steps are delegated to, and does not run here.
        /// </summary>
        public static void RunProcedure(Procedure procedure, ClientFilters filters, IATOContainer container, bool sendToDelegatedUser)
        {
            if (sendToDelegatedUser)
            {
                string user = procedure.AdvancedObservableDataModel.ObservableDataModel
                    .SelectMany(g => g.AdvancedObservableDataModel.ObservableDataModel)
                    .Select(a => a.DelegatedUser).First(u => !string.IsNullOrEmpty(u));
                BoardServerInterface.BoardServerInterface.SendProcedureToUser(user, procedure);
                return;
            }
            var runner = new ClientProcedureRunner(procedure);
            runner.Context.Filters = filters ?? new ClientFilters();
            runner.Context.ATOContainer = container != null ? container.ID : Guid.Empty;
            runner.Context.User = BoardContext.Current.GetCurrentUsername();
            runner.Context.CallStack.Push(procedure.AdvancedObservableDataModel.ObservableDataModel[0]);
            runner.Run();
        }
    }
}
