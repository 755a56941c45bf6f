/*
 * Checks how SelectionAction, the reset actions and ClientFilters change the selections and pages
 * kept for each database name. Each test builds filters through the shared helpers, runs or calls
 * one step, and compares the result as text. The text lists entities in order, so a change in
 * order shows up in the assertions.
 */
using System;
using Server = BoardServerInterface.BoardServerInterface;
using System.Collections.Generic;
using System.Linq;
using BoardSharedStructures;
using BoardUtilities;
using Procedures.Action;
using Xunit;

namespace Procedures.Tests
{
    public class SelectionTests : TestBase
    {
        /// <summary>
        /// Prints entity:elements pairs separated by spaces; Selection(1, 1, 2) and Selection(2, 2)
        /// give "1:1,2 2:2".
        /// </summary>
        static string Describe(List<UserSelection> selections) =>
            string.Join(" ", selections.Select(s => s.EntityIdx + ":" + string.Join(",", s.ElementsList.Select(e => e.ElementIdx))));

        [Fact]
        public void SelectionMergesIntoTheContextUnderItsDatabase()
        {
            var step = new SelectionAction { RunAsAdministrator = true, Filters = new ClientFilters() };
            // The selection is stored under an unrelated name before DatabaseName is set, yet the
            // result shows it applied under Db.
            step.Filters.Selections["Old"] = new List<UserSelection> { Selection(1, 3) };
            step.DatabaseName = Db;

            ProcedureContext context = Run(NewProcedure(step), Filters(Selection(1, 1), Selection(2, 1)));

            // The step's entity 1 replaces the context's 1:1 and is placed after the untouched
            // 2:1.
            Assert.Equal("2:1 1:3", Describe(context.Filters.Selections[Db]));
            // RunAsAdministrator shows up as the last argument, true.
            Assert.Equal(new object[] { Db, "Test", "tester", true }, Last("Selection").Arguments);

            // Changing DatabaseName carries the selections made under the old name over to the new
            // one.
            var renamed = new SelectionAction { DatabaseName = "A" };
            renamed.Filters.Selections["A"].Add(Selection(1, 1));
            renamed.DatabaseName = Db;
            Assert.Equal("1:1", Describe(renamed.Filters.Selections[Db]));
        }

        [Fact]
        public void SelectionWithResetDropsTheEarlierSelectionsFirst()
        {
            var step = new SelectionAction { DatabaseName = Db, ResetPreviousSelect = true };
            step.Filters.Selections[Db].Add(Selection(1, 3));

            ProcedureContext context = Run(NewProcedure(step), Filters(Selection(2, 1)));

            // The earlier 2:1 is dropped before the step's own selection is applied.
            Assert.Equal("1:3", Describe(context.Filters.Selections[Db]));
            // The reset adds a second Selection request.
            Assert.Equal(new[] { "Selection", "Selection" }, Methods);
        }

        [Fact]
        public void SelectTextNamesTheKnownEntitiesAndIsClearedWithoutSelection()
        {
            var step = new SelectionAction { DatabaseName = Db };
            step.Filters.Selections[Db].AddRange(new[] { Selection(1, 1, 2), Selection(2, 2), Selection(7, 1) });
            step.UpdateSelectText();
            // Entity 7 is not in the dictionary and is left out. Elements of one entity are joined
            // by "; " and entities by ", ".
            Assert.Equal("Region: North; South, Product: Car", step.SelectText);

            step.Filters.Selections[Db].Clear();
            step.UpdateSelectText();
            // With no selection the text becomes null, not an empty string.
            Assert.Null(step.SelectText);
        }

        [Fact]
        public void RemoveSelectionAndRemoveTreeDropSelectionsAndPages()
        {
            // Entities 1 and 2 form one tree.
            Server.Trees[Db] = new List<List<int>> { new List<int> { 1, 2 } };
            // The filters are built fresh for each run, because a run changes the filters it is
            // given.
            Func<ClientFilters> filters = () =>
            {
                ClientFilters f = Filters(Selection(1, 1), Selection(2, 1));
                f.Pages[Db] = new List<UserSelection> { Selection(1, 2), Selection(2, 2) };
                return f;
            };
            var region = new EntityParameter(Dictionary.GetEntity(1));

            ProcedureContext context = Run(NewProcedure(new ResetEntityAction { DatabaseName = Db, Entity = region, RunResetAsAdministrator = true }), filters());
            // Resetting entity 1 removes it from both the selections and the pages and leaves
            // entity 2.
            Assert.Equal("2:1", Describe(context.Filters.Selections[Db]));
            Assert.Equal("2:2", Describe(context.Filters.Pages[Db]));
            Assert.Equal(new object[] { Db, "Test", "tester", true }, Last("Selection").Arguments);

            // Resetting the tree removes every entity in entity 1's tree, which here means
            // entities 1 and 2.
            context = Run(NewProcedure(new ResetTreeAction { DatabaseName = Db, Entity = region }), filters());
            Assert.Empty(context.Filters.Selections[Db]);
            Assert.Empty(context.Filters.Pages[Db]);
        }

        /// <summary>
        /// One class implementing both screen interfaces, holding only an entity and an element
        /// index.
        /// </summary>
        class Shown : BoardBaseClasses.IPagerControl, BoardBaseClasses.ITunerState
        {
            public int EntityIdx { get; set; }

            public int ElementIdx { get; set; }
        }

        [Fact]
        public void ApplyingASelectionKeepsOnlyThePagesAndTunersTheScreenShows()
        {
            ClientFilters filters = Filters(Selection(2, 1));
            filters.Pages[Db] = new List<UserSelection> { Selection(1, 3), Selection(5, 1) };
            var tuners = new List<BoardBaseClasses.ITunerState> { new Shown { EntityIdx = 2, ElementIdx = 2 }, new Shown { EntityIdx = 6, ElementIdx = 4 } };

            ClientFilters applied = ClientFilters.CopySelectionKeepingPagersAndTunersWhenPossible(filters, new[] { new Shown { EntityIdx = 1 } }, tuners);

            // The pager on entity 1 keeps the 1:3 page and the 5:1 page is dropped. The tuner on
            // entity 6 adds 6:4, while the tuner on entity 2 does not become a page.
            Assert.Equal("1:3 6:4", Describe(applied.Pages[Db]));
            // The input still has both pages, so the result is a separate copy.
            Assert.Equal(2, filters.Pages[Db].Count);
        }

        [Fact]
        public void DataEntryTriggerSelectsEachCellThenRestoresTheSelection()
        {
            Procedure procedure = NewProcedure(new SaveCurrentSelectionAction { SaveName = "seen" });
            var cell = new DataEntryCell();
            // Entity 1 appears twice in the cell, with elements 1 and 3.
            cell.Selections.AddRange(new[] { new TypedPair<int, int>(1, 1), new TypedPair<int, int>(1, 3), new TypedPair<int, int>(2, 2) });
            ClientFilters filters = Filters(Selection(1, 2));
            var page = new LayoutEntityByPage { EntityIdx = 2, CurrentElementIdx = 1 };
            procedure.UpdateProcedureForDataEntryTrigger(Db, new[] { cell }, filters, new List<LayoutEntityByPage> { page }, BoardBaseClasses.BoardContext.Current.GetDataDictionary);

            var runner = new ServerProcedureRunner(procedure);
            runner.Context.Filters = filters;
            // The new first group is pushed by hand to start the run, and the old group runs
            // through the jumps.
            runner.Context.CallStack.Push(procedure.AdvancedObservableDataModel.ObservableDataModel[0]);
            // The last step refreshes the screen, which needs WPF.
            StopsAtWpfStep(() => runner.Run());

            // The save inside the old group saw the cell's selection: for entity 1 only element 3,
            // the later of its two pairs, plus entity 2 element 2.
            Assert.Equal("1:3 2:2", Describe(runner.Context.StoredSelections["seen"].Filters.Selections[Db]));
            // After the restore the selection is the starting 1:2 plus entity 2 at element 1, the
            // element of the screen's page.
            Assert.Equal("1:2 2:1", Describe(runner.Context.Filters.Selections[Db]));
        }
    }
}
