/*
 * Puts back a selection saved earlier under SelectionName by setting the context's filters from
 * the stored entry, then continues to the next action. It reads the same StoredSelections map of
 * the context that SaveCurrentSelectionAction writes to.
 */
using BoardUtilities;
using BoardUtilities.Globalization;
using System;
using System.Xml.Serialization;

namespace Procedures.Action
{
    [Serializable]
    public class RestoreSelectionAction : AbstractAction
    {
        private string m_SelectionName;

        public string SelectionName
        {
            get
            {
                // A null name reads as empty, so the lookup key is never null and an unnamed
                // action looks up the empty name.
                if (m_SelectionName == null)
                {
                    m_SelectionName = String.Empty;
                }
                return m_SelectionName;
            }
            set
            {
                m_SelectionName = value;
                NotifyPropertyChanged("SelectionName");
            }
        }

        [XmlIgnore]
        public override string Detail
        {
            get
            {
                return SelectionName;
            }
            set
            {
                NotifyPropertyChanged("Detail");
            }
        }

        public override string Name
        {
            get
            {
                return Localize.Me("Restore selection");
            }
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            // An unknown name throws a BoardServerException that includes the name, so the step
            // does not return a next action.
            if (!context.StoredSelections.ContainsKey(SelectionName))
            {
                throw new BoardSharedStructures.BoardServerException(String.Format(Localize.Me("Cannot restore selection '{0}'."), SelectionName));
            }

            // The filters go through Cloner.Clone instead of being assigned straight from the
            // stored entry.
            context.Filters = Cloner.Clone(context.StoredSelections[SelectionName].Filters);

            return new ProcedureActionResponse()
            {
                NextAction = context.Procedure.NextAction(this)
            };
        }
    }
}
