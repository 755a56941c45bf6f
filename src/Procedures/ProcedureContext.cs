/*
 * Holds the state of one procedure run: the procedure, the filters, the user, session and capsule
 * details, and the call stack the runner pops from. The stack is a list whose last item is the
 * top, and steps push their successors and return points onto it. SerializedPages falls back to a
 * table built from the filters' pages until one is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using BoardSharedStructures;

namespace Procedures
{
    /// <summary>
    /// The steps still to run, top last. Clear keeps the unclearable ones.
    /// </summary>
    public class ProcedureCallStack : List<IAction>
    {
        public void Push(IAction action)
        {
            Add(action);
        }

        public IAction Peek()
        {
            // Index Count - 1 is the top, and an empty stack throws here, so callers check Count
            // first, as the runner's loop does.
            return this[Count - 1];
        }

        public IAction Pop()
        {
            IAction action = Peek();
            RemoveAt(Count - 1);
            return action;
        }

        public new void Clear()
        {
            // Hides List.Clear and removes every item except those whose UnclearableAction is
            // true, keeping their order. A call made through a List<IAction> reference still
            // reaches the base Clear, since new does not override.
            RemoveAll(a => !a.UnclearableAction);
        }

        public void FullClear()
        {
            base.Clear();
        }
    }

    /// <summary>
    /// The state of a procedure run.
    /// </summary>
    public class ProcedureContext
    {
        Hashtable m_SerializedPages;

        public Guid ID { get; set; } = Guid.NewGuid();

        public Procedure Procedure { get; set; }

        public ClientFilters Filters { get; set; } = new ClientFilters();

        public ProcedureCallStack CallStack { get; set; } = new ProcedureCallStack();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Dictionary<string, SerializableClientFilters> StoredSelections { get; } = new Dictionary<string, SerializableClientFilters>();

        public string User { get; set; }

        public string SessionID { get; set; }

        public Guid ATOContainer { get; set; }

        public string CapsulePath { get; set; }

        public LocationEnum CapsuleLocation { get; set; }

        public string LastCapsuleUsed { get; set; }

        public Guid LastScreenUsed { get; set; }

        public bool OperationCancelled { get; set; }

        public bool DoNotDecrementServerRunningOnExit { get; set; }

        public bool CanExecuteSecurityCriticalProcedures { get; set; }

        /// <summary>
        /// The filters' pages in written form, which the filters themselves do not carry.
        /// </summary>
        public Hashtable SerializedPages
        {
            // A value that was set wins. Otherwise the table is rebuilt from Filters.Pages on each
            // read, so later filter changes show up.
            get { return m_SerializedPages ?? SerializableClientFilters.ToSelectHashtable(Filters.Pages); }
            set { m_SerializedPages = value; }
        }

        public void ResetGuid()
        {
            ID = Guid.NewGuid();
        }

        public void UpdateClientFilters(ClientFilters filters)
        {
            Filters = filters;
        }
    }

    public class ProcedureActionResponse
    {
        public IAction NextAction { get; set; }

        public ActionResponse ServerResponse { get; set; }
    }

    /// <summary>
    /// What a step hands to a client command.
    /// </summary>
    public class ProcedureCommandsArgs
    {
        public ProcedureContext Context { get; set; }

        public IAction CurrentAction { get; set; }
    }
}
