/*
 * Implements a procedure step that applies a stored set of user selections, kept per database name
 * inside ClientFilters. UpdateSelectText asks the server to evaluate those selections and turns
 * the result into a readable summary in SelectText, which Detail shows along with notes for the
 * reset and administrator flags. The DatabaseName setter moves the stored selection list to the
 * new name so it stays reachable. Execute can first reset earlier selections, then makes sure the
 * list sits under the current database name, merges it into the context filters and runs the
 * server selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Interfaces;

namespace Procedures.Action
{
    /// <summary>
    /// Class which represents an action Selection
    /// </summary>
    [Serializable]
    public class SelectionAction : AbstractAction
    {
        /// <summary>
        /// Created on first read with an empty selection list under the current DatabaseName; the
        /// rest of the class expects the list to be stored under that same key.
        /// </summary>
        private ClientFilters _filters;
        public ClientFilters Filters
        {
            get
            {
                if (_filters == null)
                {
                    _filters = new ClientFilters();
                    _filters.Selections.Add(DatabaseName, new List<UserSelection>());
                }
                return _filters;
            }
            set
            {
                _filters = value;
                NotifyPropertyChanged("Filters");
            }
        }

        #region ISimpleAction Members
        /// <summary>
        /// Gets the Name of the action.
        /// </summary>
        public override string Name
        {
            get { return Localize.Me("Selection"); }
        }
        #endregion

        #region IModelElement Members
        /// <summary>
        /// Gets or sets the Detail of the action
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.Xml.Serialization.XmlIgnore]
        public override string Detail
        {
            get
            {
                // A null SelectText gives an empty builder, so Detail then holds only the flag
                // note, if any.
                StringBuilder actionDetail = new StringBuilder(SelectText);
                
                // Only one note is added. For example, SelectText "Region: North" with both flags
                // set gives "Region: North", a line break, then the combined
                // reset-and-administrator note.
                if (ResetPreviousSelect && RunAsAdministrator)
                {
                    // The line break is added only when there is text before it, so a note never
                    // starts with a blank line.
                    if (actionDetail.Length>0)
                    {
                        actionDetail.AppendLine();
                    }
                    actionDetail.Append(Localize.Me("(Reset previous selections and run as Administrator)"));
                }
                else if (ResetPreviousSelect)
                {
                    if (actionDetail.Length>0)
                    {
                        actionDetail.AppendLine();
                    }
                    actionDetail.Append(Localize.Me("(Reset previous selections)"));
                }
                else if (RunAsAdministrator)
                {
                    if (actionDetail.Length>0)
                    {
                        actionDetail.AppendLine();
                    }
                    actionDetail.Append(Localize.Me("(Run as Administrator)"));
                }

                return actionDetail.ToString(); 
            }
            set { NotifyPropertyChanged("Detail"); }
        }

        private string _selectText;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string SelectText
        {
            get { return _selectText; }
            set
            {
                _selectText = value;
                NotifyPropertyChanged("SelectText");
                // Detail is built from SelectText, so its change is announced as well.
                NotifyPropertyChanged("Detail");
            }
        }

        /// <summary>
        /// Update the SelectText from selection
        /// </summary>
        public void UpdateSelectText()
        {
            try
            {
                // With no dictionary for this database, or no selections stored under its name,
                // control falls through to the clearing at the end.
                DataDictionary currentDataDictionary = BoardContext.Current.GetDataDictionary(DatabaseName);
                if (currentDataDictionary != null)
                {
                    if (Filters.Selections.ContainsKey(DatabaseName)
                        && Filters.Selections[DatabaseName] != null
                        && Filters.Selections[DatabaseName].Count > 0)
                    {
                        // The server evaluates the stored filters; its returned client filters are
                        // preferred, and the local list is used when the returned entry is null.
                        SelectResponse responseSelection = BoardServerInterface.BoardServerInterface.ExecuteSelection(Filters, DatabaseName, null);
                        StringBuilder localStringBuilder = new StringBuilder();
                        
                        if (responseSelection.ClientFilters.Selections.ContainsKey(DatabaseName))
                        {
                            List<UserSelection> selectionList = responseSelection.ClientFilters.Selections[DatabaseName] ?? Filters.Selections[DatabaseName];
                            if (selectionList != null)
                            {
                                foreach (UserSelection selection in selectionList)
                                {
                                    // Selections whose entity is not in the dictionary are left
                                    // out of the summary.
                                    if (currentDataDictionary.Entities.ContainsKey(selection.EntityIdx))
                                    {
                                        localStringBuilder.Append(currentDataDictionary.Entities[selection.EntityIdx].Description);
                                        localStringBuilder.Append(": ");
                                        // Each entity adds "Description: filter text, ", with the
                                        // filter text built from the server-side filter for that
                                        // entity.
                                        localStringBuilder.Append(BoardClientUtils.GetFiltersTextEx(DatabaseName, responseSelection.ClientFilters, responseSelection.ServerFilters.GetSelectionFilter(DatabaseName, selection.EntityIdx), currentDataDictionary, selection.EntityIdx, SelectionExParser.LimitedDefaultConfigurations , new BoardClientLibrary.DataStructures.EntityElementsListFactory(), Localize.Localizer));
                                        localStringBuilder.Append(", ");
                                    }
                                }
                            }
                        }

                        if (localStringBuilder.Length > 0)
                        {
                            // Drops the trailing ", ". For example, "A: x, B: y, " becomes "A: x,
                            // B: y".
                            localStringBuilder.Remove(localStringBuilder.Length - 2, 2);  
                        }
                        
                        SelectText = localStringBuilder.ToString();
                        // Returning here keeps the new text from being cleared below.
                        return;
                    }
                }
            }
            catch { }

            // Any exception, a missing dictionary or an empty selection list leaves SelectText
            // null, which also raises Detail's notification.
            SelectText = null; // Explicit clearing of the result.
        }

        [System.Xml.Serialization.XmlAttribute]
        public override string DatabaseName
        {
            get { return base.DatabaseName; }
            set
            {
                // When the name really changes, the list stored under the old name is moved to the
                // new one. Reading Filters here can itself create the filters under the old name,
                // which are then moved.
                if (!string.IsNullOrEmpty(value)
                    && value != base.DatabaseName
                    && Filters != null // we may not be initialized...
                    && this.Filters.Selections.ContainsKey(base.DatabaseName))
                {
                    List<UserSelection> ls = Filters.Selections[base.DatabaseName];
                    Filters.Selections.Remove(base.DatabaseName);
                    Filters.Selections.Add(value, ls);
                }

                // The base name is changed last because the condition above and the move both read
                // the old name.
                base.DatabaseName = value;
            }
        }

        private bool m_RunAsAdministrator;
        public bool RunAsAdministrator
        {
            get { return m_RunAsAdministrator; }
            set
            {
                m_RunAsAdministrator = value;
                NotifyPropertyChanged("RunAsAdministrator");
            }
        }

        private bool m_ResetPreviousSelect;
        public bool ResetPreviousSelect
        {
            get { return m_ResetPreviousSelect; }
            set
            {
                m_ResetPreviousSelect = value;
                NotifyPropertyChanged("ResetPreviousSelect");
            }
        }
        #endregion

        #region ISimpleAction Members

        /// <summary>
        /// Method called at the execution of the action
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            // The reset runs through a ResetToAllAction with the same database, administrator flag
            // and delegated user; its client filters are written into the context so the merge
            // below starts from the reset state.
            if (ResetPreviousSelect)
            {
                ResetToAllAction resetToAllAction =
                    new ResetToAllAction
                    {
                        DatabaseName = DatabaseName,
                        RunAsAdmin = this.RunAsAdministrator,
                        DelegatedUser = this.DelegatedUser
                    };

                ProcedureActionResponse resetResponse = resetToAllAction.Execute(context);

                if (resetResponse != null && resetResponse.ServerResponse != null && ((SelectResponse)resetResponse.ServerResponse).ClientFilters != null)
                {
                    context.UpdateClientFilters(((SelectResponse)resetResponse.ServerResponse).ClientFilters);
                }
            }

            ProcedureActionResponse response = new ProcedureActionResponse
            {
                NextAction = context.Procedure.NextAction(this)
            };

            // Re-keys the list when it sits under a single other name, for example stored under
            // "Sales" while the action now targets "Budget". With several keys, or none, nothing
            // is moved.
            if (!Filters.Selections.ContainsKey(DatabaseName) && Filters.Selections.Count == 1)
            {
                List<UserSelection> selections = null;
                string keyToReplace = null;
                // The loop only takes the first and only key, then stops.
                foreach (string key in Filters.Selections.Keys)
                {
                    keyToReplace = key;
                    selections = Filters.Selections[key];
                    break;
                }
                if (selections != null && keyToReplace != null)
                {
                    this.Filters.Selections.Remove(keyToReplace);
                    this.Filters.Selections.Add(this.DatabaseName, selections);
                }
            }

            // A clone of this action's filters is merged into the context filters for this
            // database, and the context holding the merged filters is then passed to the server
            // call below.
            ClientFilters.MergeFilters(context.Filters, Cloner.Clone<ClientFilters>(this.Filters), this.DatabaseName);

            // The server result is attached to the response whose next action was already set
            // above.
            response.ServerResponse =
                BoardServerProcedureInterface.Selection(
                    context,
                    this.DatabaseName,
                    context.Procedure.Description,
                    context.User,
                    this.RunAsAdministrator);

            return response;
        }

        #endregion
    }
}
