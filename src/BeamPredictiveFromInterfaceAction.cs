/*
 * A server-side procedure action that runs a beam prediction on its DatabaseName. Three bindable
 * settings, the scenario model, a forecast-only flag and a scenario-select flag, are sent to the
 * server on Execute. The server's answer comes back paired with the procedure's next action.
 */
using System;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities.Globalization;

namespace Procedures.Action
{
    [Serializable]
    public class BeamPredictiveFromInterfaceAction : AbstractAction
    {
        private BeamScenarioModel m_BeamScenario;

        public BeamScenarioModel BeamScenario
        {
            get { return m_BeamScenario; }
            set
            {
                m_BeamScenario = value;
                NotifyPropertyChanged("BeamScenario");
            }
        }

        private bool m_IsForecastOnly;

        public bool IsForecastOnly
        {
            get { return m_IsForecastOnly; }
            // As with the other setters, listeners are told on every assignment, with no check for
            // an unchanged value.
            set
            {
                m_IsForecastOnly = value;
                NotifyPropertyChanged("IsForecastOnly");
            }
        }

        private bool m_UseScenarioSelect;

        public bool UseScenarioSelect
        {
            get { return m_UseScenarioSelect; }
            set
            {
                m_UseScenarioSelect = value;
                NotifyPropertyChanged("UseScenarioSelect");
            }
        }

        public override string Name
        {
            get { return Localize.Me("Beam Predictive"); }
        }

        public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
        {
            return ProcedureExecutionSide.Server;
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            // The two flags go to the server as forecast-only, then scenario-select; swapping them
            // would still compile, so keep this order.
            return new ProcedureActionResponse
            {
                ServerResponse = BoardServerProcedureInterface.BeamPredictive(context, DatabaseName, context.Procedure.Description, context.User, BeamScenario, IsForecastOnly, UseScenarioSelect),
                NextAction = context.Procedure.NextAction(this)
            };
        }
    }
}
