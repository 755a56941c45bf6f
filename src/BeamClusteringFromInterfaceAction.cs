/*
 * A server-side procedure action that runs beam clustering on its DatabaseName. Bindable
 * properties hold the clustering model and whether the clustering select is used, and Execute
 * sends both to the server with the procedure description and user. Execute also returns the
 * procedure's next action.
 */
using System;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities.Globalization;

namespace Procedures.Action
{
    [Serializable]
    public class BeamClusteringFromInterfaceAction : AbstractAction
    {
        private BeamClusteringModel m_BeamClustering;

        public BeamClusteringModel BeamClustering
        {
            get { return m_BeamClustering; }
            // Notifies on every assignment, even of an equal value; the name is a literal string,
            // so it must be kept in step if the property is renamed.
            set
            {
                m_BeamClustering = value;
                NotifyPropertyChanged("BeamClustering");
            }
        }

        private bool m_UseClusteringSelect;

        public bool UseClusteringSelect
        {
            get { return m_UseClusteringSelect; }
            set
            {
                m_UseClusteringSelect = value;
                NotifyPropertyChanged("UseClusteringSelect");
            }
        }

        public override string Name
        {
            get { return Localize.Me("Beam Clustering"); }
        }

        public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
        {
            return ProcedureExecutionSide.Server;
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            return new ProcedureActionResponse
            {
                ServerResponse = BoardServerProcedureInterface.BeamClustering(context, DatabaseName, context.Procedure.Description, context.User, BeamClustering, UseClusteringSelect),
                NextAction = context.Procedure.NextAction(this)
            };
        }
    }
}
