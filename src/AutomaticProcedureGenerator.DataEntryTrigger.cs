using System;
using System.Collections.Generic;
using System.Linq;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardSharedStructures;
using BoardUtilities;

namespace Procedures.Action
{
    public static partial class AutomaticProcedureGenerator
    {
        /// <summary>
        /// Aggiorna la procedura con le informazioni fornite dal Data entry sheet.
        /// </summary>
        /// <param name="procedure">Procedura originale</param>
        /// <param name="dbName">DB di riferimento</param>
        /// <param name="changedCells">Celle oggetto della modifica</param>
        /// <param name="filters">Filtri correnti</param>
        /// <param name="entitiesByPage">Entità agganciate al data entry sheet.</param>
        /// <param name="dataDictionaryGetter">Funzione che restituisce il data dictionary del database</param>
        /// <returns>Procedura aggiornata</returns>
        public static Procedure UpdateProcedureForDataEntryTrigger(this Procedure procedure, string dbName, IEnumerable<DataEntryCell> changedCells, ClientFilters filters, List<LayoutEntityByPage> entitiesByPage, Func<string, DataDictionary> dataDictionaryGetter)
        {
            // A new name keeps the rewritten copy distinct from the stored procedure.
            procedure.Name = Guid.NewGuid().ToString();
            // The original first group is the body re-run for each changed cell; the procedure
            // must have at least one group or this throws.
            ActionsGroup firstGroup = procedure.AdvancedObservableDataModel.ObservableDataModel[0];
            // The current selection is saved first so it can be restored after each cell's pass.
            var selectionGroup = new ActionsGroup();
            selectionGroup.Description = "New Main";
            
            //salvo al volo la selezione di partenza
            selectionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new SaveCurrentSelectionAction { DatabaseName = dbName, SaveName = "InitialSelection" });

            // For each cell: narrow the selection, run the original first group and come back,
            // then restore the starting selection.
            foreach (var cell in changedCells)
            {
                var selAction = new SelectionAction { DatabaseName = dbName, Filters = new ClientFilters() };
                foreach (var cellSelection in cell.Selections)
                {
                    //se sono elementi eseguo una selezione di elementi
                    if (cellSelection.First > 0 && cellSelection.Second > 0)
                    {
                        if (!selAction.Filters.Selections.ContainsKey(dbName))
                            selAction.Filters.Selections.Add(dbName, new List<UserSelection>());

                        // One selection per entity: a later pair for the same entity replaces the
                        // earlier one.
                        selAction.Filters.Selections[dbName].RemoveAll(x=>x.EntityIdx == cellSelection.First);
                        var userSelection = new UserSelection(cellSelection.First, UserSelectionMode.Refine);
                        // ReSharper disable once PossibleNullReferenceException
                        userSelection.ElementsList.Add(new UserSelectionElement(cellSelection.Second));
                        selAction.Filters.Selections[dbName].Add(userSelection);
                    }
                }

                //aggiungo l'azione di selezione solo se ho qualcosa da selezionare
                if (selAction.Filters.Selections.ContainsKey(dbName) && selAction.Filters.Selections[dbName].Any())
                    selectionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(selAction);


                // GetBack returns control here after the target group runs, so the restore below
                // runs for every cell.
                var goToGroupAction = new GoToGroupAction
                                          {
                                              GoToID = firstGroup.ID,
                                              GetBack = true
                                          };
                selectionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(goToGroupAction);

                //ripristina la selezione di partenza
                selectionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new RestoreSelectionAction { DatabaseName = dbName, SelectionName = "InitialSelection" });
            }

            selectionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new RefreshScreenAction());
            // Inserted at index 0 so the new group runs before everything else and drives the
            // original first group.
            procedure.AdvancedObservableDataModel.ObservableDataModel.Insert(0, selectionGroup);

            //aggiorno le pagine secondarie come se un utente avesse selezionato il singolo elemento
            if (entitiesByPage.Any())
            {
                // The caller runs the procedure with these filters, so the pages are refined in
                // them and the saved starting selection carries them to every cell.
                entitiesByPage.ForEach(d =>
                {
                    // Each page entity is refined to its current element, as if the user had
                    // picked it.
                    ClientFilters.UpdateFilters(dbName, filters, new SortedDictionary<int, List<int>>
                    {
                        {d.EntityIdx, new List<int> {d.CurrentElementIdx}}
                    }, dataDictionaryGetter(dbName), UserSelectionMode.Refine);
                });
            }

            return procedure;
        }
    }
}
