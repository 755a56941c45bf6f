/*
 * Stores the context's current filters under SaveName in the context's StoredSelections, where a
 * later restore step looks them up, then moves to the next action. Saving under a name that is
 * already present overwrites that entry. The step asks for the procedure context to be saved after
 * it runs.
 */
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Procedures.Action
{
    [Serializable]
    public class SaveCurrentSelectionAction : AbstractAction
    {
        private string m_SaveName;

        public string SaveName
        {
            get
            {
                // A null name reads as empty, so an unnamed action saves under the empty name
                // instead of a null key.
                if (m_SaveName == null)
                {
                    m_SaveName = String.Empty;
                }
                return m_SaveName;
            }
            set
            {
                m_SaveName = value;
                NotifyPropertyChanged("SaveName");
            }
        }

        [XmlIgnore]
        public override string Detail
        {
            get
            {
                return SaveName;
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
                return Localize.Me("Save current selection");
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        public override bool SaveContextAfterExecution
        {
            get
            {
                return true;
            }
        }

        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            // Removing first lets a name be reused: the last save under a name wins.
            if (context.StoredSelections.ContainsKey(SaveName))
            {
                context.StoredSelections.Remove(SaveName);
            }
            
            // The current filters are passed through Cloner.Clone and wrapped in
            // SerializableClientFilters before being stored.
            context.StoredSelections.Add(SaveName, new SerializableClientFilters(Cloner.Clone(context.Filters)));

            return new ProcedureActionResponse()
            {
                NextAction = context.Procedure.NextAction(this)
            };
        }
    }
}
