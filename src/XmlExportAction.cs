using BoardClientLibrary;
using BoardSharedStructures;
using BoardUtilities.Globalization;
using System;
using System.Xml.Serialization;

namespace Procedures.Action
{
    /// <summary>
    /// An action that exports layouts in xml
    /// </summary>
    [Serializable]
    public class XMLExportAction : LayoutExportAction
    {
        private bool m_Grouped;

        public override string Name
        {
            get
            {
                return "Export to XML";
            }
        }

        /// <summary>
        /// Detail is a fixed text, and the setter only raises the change notification.
        /// </summary>
        [XmlIgnore]
        public override string Detail
        {
            get
            {
                return "Export a layout to XML file";
            }
            set
            {
                NotifyPropertyChanged("Detail");
            }
        }

        /// <summary>
        /// Set to true to get a grouped xml file. Grouping groups only standard output entities, not formula ones. If false its a normal xml with columns for each entitiy.
        /// For example:
        /// 
        /// NOT GROUPED:
        /// 
        /// Entity|EntityA|EntityB|Amount
        /// ----------+-------+-------+--------
        /// Piemonte|Uomo|Bici|1
        /// Piemonte|Donna|Carrozzina|1
        /// Piemonte|Uomo|Bici|1
        /// Piemonte|Donna|Carrozzina|1
        /// Piemonte|Uomo|Carroz.2|1
        /// Piemonte|Uomo|Carroz.2|1
        /// 
        /// GROUPED:
        /// Entity|EntityA|EntityB|Amount
        /// ----------+-------+-------+--------
        /// Piemonte|Uomo|Bici|2
        /// Piemonte|Donna|Carrozzina|2
        /// Piemonte|Uomo|Carroz.2|2
        /// 
        /// </summary>
        public bool Grouped
        {
            get
            {
                return m_Grouped;
            }
            set
            {
                m_Grouped = value;
                NotifyPropertyChanged("Grouped");
            }
        }        

        /// <summary>
        /// Writes CoreLayout to FilePath either as grouped rows with summed amounts, or as flat
        /// rows with one row per record. The database name is taken from the layout itself, not
        /// from the action's DatabaseName.
        /// </summary>
        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            if (Grouped)
            {
                LayoutExportWriterUtilities.CreateGroupedXML(this.CoreLayout, this.CoreLayout.DatabaseName, this.FilePath, context);
            }
            else
            {
                LayoutExportWriterUtilities.CreateFlattenedXML(this.CoreLayout, this.CoreLayout.DatabaseName, this.FilePath, context);
            }
            return new ProcedureActionResponse()
            {
                NextAction = context.Procedure.NextAction(this)
            };
        }
    }
}
