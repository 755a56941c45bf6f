using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Procedures
{
    public enum ProcedureBehaviours
    {
        Normal,
        ExecuteAndForget
    }

    public enum ProcedureWindowEnum
    {
        Progress,
        NoProgress
    }

    public enum ProcedureType
    {
        Capsule,
        Database,
        Task,
        DBUpdate
    }

    public enum ProcedureExecutionSide
    {
        UnSpecified,
        Client,
        Server,
        ServerOnly,
        ClientAndServerBothSide
    }

    /// <summary>
    /// An ordered collection of model items, written as the content of its owner.
    /// </summary>
    [Serializable]
    public class AdvancedObservableDataModel<T>
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<T> ObservableDataModel { get; } = new ObservableCollection<T>();
    }

    /// <summary>
    /// The groups of a procedure. Not generic, so that XAML can name it.
    /// </summary>
    [Serializable]
    public class ProcedureDataModel : AdvancedObservableDataModel<ActionsGroup>
    {
    }

    /// <summary>
    /// The steps of a group. Not generic, so that XAML can name it.
    /// </summary>
    [Serializable]
    public class ActionsGroupDataModel : AdvancedObservableDataModel<ISimpleAction>
    {
    }

    /// <summary>
    /// What identifies a procedure and where it is stored.
    /// </summary>
    [Serializable]
    public class CoreProcedure
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string DefaultDatabase { get; set; }

        public ProcedureType ProcedureType { get; set; }

        /// <summary>
        /// Path of the file the procedure was last saved to.
        /// </summary>
        public string PreviousFileLocation { get; set; }
    }

    /// <summary>
    /// A procedure: groups of steps. A run starts with the first group; the others run only
    /// when a step goes to them.
    /// </summary>
    [Serializable]
    public class Procedure : CoreProcedure
    {
        public ProcedureBehaviours ProcedureBehaviour { get; set; }

        public ProcedureWindowEnum ProcedureWindowEnum { get; set; }

        public ProcedureDataModel AdvancedObservableDataModel { get; set; } = new ProcedureDataModel();

        /// <summary>
        /// The first step of a group, or the step after the given one in its group; null at the
        /// end of a group or for a step in no group.
        /// </summary>
        public IAction NextAction(IAction action)
        {
            ActionsGroup group = action as ActionsGroup;
            if (group != null)
            {
                return group.AdvancedObservableDataModel.ObservableDataModel.FirstOrDefault();
            }
            foreach (ActionsGroup g in AdvancedObservableDataModel.ObservableDataModel)
            {
                int index = g.AdvancedObservableDataModel.ObservableDataModel.IndexOf(action as ISimpleAction);
                if (index >= 0)
                {
                    return index + 1 < g.AdvancedObservableDataModel.ObservableDataModel.Count ? g.AdvancedObservableDataModel.ObservableDataModel[index + 1] : null;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A named group of steps.
    /// </summary>
    [Serializable]
    public class ActionsGroup : IAction
    {
        public Guid ID { get; set; } = Guid.NewGuid();

        public string Description { get; set; }

        public bool IsDisabled { get; set; }

        public bool IsBreakpointEnabled { get; set; }

        public bool UnclearableAction => false;

        public ActionsGroupDataModel AdvancedObservableDataModel { get; set; } = new ActionsGroupDataModel();
    }
}
