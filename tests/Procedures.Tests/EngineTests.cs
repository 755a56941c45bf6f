/*
 * Checks the procedure engine's control flow by running actions against a ProcedureContext. The
 * runs cover how exit, group jumps, disabled steps, breakpoints and the debug step change the call
 * stack. They also cover how saved selections are copied and restored, and what the generator and
 * the data-entry trigger build into a procedure. Most tests assert on Methods, the names of the
 * server calls in order. A step that makes no server call is therefore seen only through its
 * effect on the steps after it.
 */
using System;
using Server = BoardServerInterface.BoardServerInterface;
using System.Collections.Generic;
using System.Linq;
using BoardClientLibrary;
using BoardSharedStructures;
using BoardUtilities;
using Procedures.Action;
using Xunit;

namespace Procedures.Tests
{
    public class EngineTests : TestBase
    {
        [Fact]
        public void ExitProcedureStopsTheRunAndKeepsOnlyUnclearableSteps()
        {
            // The exit step ends the run before ClearCubesAction, so only the extraction reaches
            // the server.
            Run(new ExtractAllCubesAction(), new ExitProcedureAction(), new ClearCubesAction(Db, new List<string> { "amount" }));
            Assert.Equal(new[] { "ExtractAllCubes" }, Methods);

            var restart = new RestartProcedureAction();
            var context = new ProcedureContext { Procedure = NewProcedure() };
            // The restart step is pushed first and a placeholder above it. After exit, only the
            // restart step is left on the stack.
            context.CallStack.Push(restart);
            context.CallStack.Push(new PlaceholderAction());
            new ExitProcedureAction().Execute(context);
            Assert.Same(restart, context.CallStack.Single());
            // FullClear also removes the steps that exit keeps.
            context.CallStack.FullClear();
            Assert.Empty(context.CallStack);
        }

        [Fact]
        public void GoToGroupRunsTheTargetThenComesBackOnlyWithGetBack()
        {
            // The target group is added after the starting group, so it runs only through the
            // jump.
            ActionsGroup target = Group(new ExtractAllCubesAction());
            foreach (bool getBack in new[] { true, false })
            {
                // Requests are cleared on each pass, so the second pass does not see the first
                // pass's calls.
                Server.Requests.Clear();
                Procedure procedure = NewProcedure(new GoToGroupAction { GoToID = target.ID, GetBack = getBack }, new CrawlerScanAction());
                procedure.AdvancedObservableDataModel.ObservableDataModel.Add(target);
                Run(procedure);
                // With GetBack the run returns after the target and the scan that follows the jump
                // runs; without it the run ends in the target.
                Assert.Equal(getBack ? new[] { "ExtractAllCubes", "CrawlerScan" } : new[] { "ExtractAllCubes" }, Methods);
            }
        }

        [Fact]
        public void DisabledStepIsSkippedAndReloadRamCubesMovesOn()
        {
            // The disabled extraction makes no request. ReloadRAMCubeAction makes none here
            // either, but the run still goes on to the scan.
            Run(new ExtractAllCubesAction { IsDisabled = true }, new ReloadRAMCubeAction(), new CrawlerScanAction());
            Assert.Equal(new[] { "CrawlerScan" }, Methods);
        }

        [Fact]
        public void BreakpointRunsTheDebugStepBeforeTheStep()
        {
            // The debug step needs the WPF client, which is missing here: the run stops in it.
            StopsAtWpfStep(() => Run(new ExtractAllCubesAction(), new CrawlerScanAction { IsBreakpointEnabled = true }));
            // The extraction before the breakpoint ran. The scan did not, because the debug step
            // placed ahead of it halted the run.
            Assert.Equal(new[] { "ExtractAllCubes" }, Methods);
        }

        [Fact]
        public void RestoreSelectionGivesBackAnIndependentCopy()
        {
            // Saves entity 1 element 2 as "start", resets entity 1 and then restores "start", so
            // element 2 must be back at the end.
            ProcedureContext context = Run(NewProcedure(
                new SaveCurrentSelectionAction { SaveName = "start" },
                new ResetEntityAction { DatabaseName = Db, Entity = new EntityParameter(Dictionary.GetEntity(1)) },
                new RestoreSelectionAction { SelectionName = "start" }), Filters(Selection(1, 2)));

            Assert.Equal(2, context.Filters.Selections[Db].Single().ElementsList.Single().ElementIdx);
            // Clearing the live selection must leave the stored one intact, which shows the
            // restore gave the context a copy and not the stored object.
            context.Filters.Selections[Db].Clear();
            Assert.Single(context.StoredSelections["start"].Filters.Selections[Db]);

            // Restoring a name that was never saved throws, and the message quotes the name.
            var error = Assert.Throws<BoardServerException>(() => Run(new RestoreSelectionAction { SelectionName = "none" }));
            Assert.Equal("Cannot restore selection 'none'.", error.Message);
        }

        [Fact]
        public void DataEntryTriggerPutsANewFirstGroupAroundTheOldOne()
        {
            Procedure procedure = NewProcedure(new ExtractAllCubesAction());
            ActionsGroup oldFirst = procedure.AdvancedObservableDataModel.ObservableDataModel[0];
            var cell = new DataEntryCell();
            cell.Selections.Add(new TypedPair<int, int>(1, 2));
            var emptyCell = new DataEntryCell();
            // The second cell's only pair has entity index 0.
            emptyCell.Selections.Add(new TypedPair<int, int>(0, 1));

            // The trigger inserts a new group at index 0, and the old first group moves to index
            // 1.
            procedure.UpdateProcedureForDataEntryTrigger(Db, new[] { cell, emptyCell }, new ClientFilters(), new List<LayoutEntityByPage>(), BoardBaseClasses.BoardContext.Current.GetDataDictionary);

            ActionsGroup first = procedure.AdvancedObservableDataModel.ObservableDataModel[0];
            Assert.Same(oldFirst, procedure.AdvancedObservableDataModel.ObservableDataModel[1]);
            // The new group saves the selection at the start and refreshes the screen at the end.
            // Between them each cell gets a jump and a restore, but only the first cell gets a
            // SelectionAction. The cell whose pair has entity 0 still gets its jump and restore.
            Assert.Equal(new[] { typeof(SaveCurrentSelectionAction), typeof(SelectionAction), typeof(GoToGroupAction), typeof(RestoreSelectionAction), typeof(GoToGroupAction), typeof(RestoreSelectionAction), typeof(RefreshScreenAction) },
                first.AdvancedObservableDataModel.ObservableDataModel.Select(s => s.GetType()));
            Assert.All(first.AdvancedObservableDataModel.ObservableDataModel.OfType<GoToGroupAction>(), g => Assert.True(g.GoToID == oldFirst.ID && g.GetBack));
            // The one selection built is element 2 of entity 1, taken from the first cell's pair.
            Assert.Equal(2, first.AdvancedObservableDataModel.ObservableDataModel.OfType<SelectionAction>().Single().Filters.Selections[Db].Single().ElementsList.Single().ElementIdx);
        }

        [Fact]
        public void GeneratorBuildsExtractionAndAlignmentWithTheGivenCube()
        {
            Cube cube = Dictionary.GetCube("amount");
            // The extraction step carries the cube name, version 4 as a short, the database, the
            // tab flag and an empty output file.
            var extract = (ExtractCubeAction)AutomaticProcedureGenerator.CreateCubeExtractionProcedure(cube, 4, Db, true).AdvancedObservableDataModel.ObservableDataModel[0].AdvancedObservableDataModel.ObservableDataModel[0];
            Assert.Equal(new object[] { "amount", (short)4, Db, true, "" }, new object[] { extract.Cube.CubeName, extract.Version, extract.DatabaseName, extract.TabDelimited, extract.OutputFile });

            // The alignment group holds the align step with no RAM boost and then a message step
            // naming the cube.
            ActionsGroup align = AutomaticProcedureGenerator.CreateCubeVersionAlignmentProcedure(cube, 4, Db).AdvancedObservableDataModel.ObservableDataModel[0];
            var step = (CubeAlignAction)align.AdvancedObservableDataModel.ObservableDataModel[0];
            Assert.Equal(new object[] { "amount", (short)4, Db, RamBoosterLevel.NoBoost }, new object[] { step.Cube.CubeName, step.Version, step.DatabaseName, step.RAMBoost });
            Assert.Equal("Cube Amount aligned.", ((ShowMessageAction)align.AdvancedObservableDataModel.ObservableDataModel[1]).Message);
        }

        /// <summary>
        /// Wraps DebugAction's InteractiveStep and PostInteractiveStep so the test can call each
        /// stage on its own, without the WPF client.
        /// </summary>
        class DebugStep : DebugAction
        {
            public void Interact(ProcedureContext context) => InteractiveStep(context);

            public ProcedureActionResponse Post(ProcedureContext context) => PostInteractiveStep(context);
        }

        [Fact]
        public void DebugContinuesWithoutLicenceAndNextStepArmsTheFollowingStep()
        {
            // The static DebugChoice is set to Stop so the test can show the interactive stage
            // does not take it up here.
            WorkspaceCommands.DebugChoice = ContinueDebugAction.Stop;
            var next = new CrawlerScanAction();
            var here = new ExtractAllCubesAction();
            Procedure procedure = NewProcedure(here, next);
            procedure.ProcedureType = ProcedureType.Task;
            var context = new ProcedureContext { Procedure = procedure };
            var debug = new DebugStep { ContinueDebugAction = ContinueDebugAction.NextStep };

            debug.Interact(context);
            // For a task procedure under this test context, the interactive stage drops the
            // requested NextStep and the Stop choice and sets Continue.
            Assert.Equal(ContinueDebugAction.Continue, debug.ContinueDebugAction);

            context.CallStack.Push(here);
            debug.ContinueDebugAction = ContinueDebugAction.NextStep;
            // With NextStep, the post stage finds the step on top of the call stack in the
            // procedure and sets a breakpoint on the step after it.
            debug.Post(context);
            Assert.True(next.IsBreakpointEnabled);

            debug.ContinueDebugAction = ContinueDebugAction.Stop;
            // With Stop, the post stage empties the call stack, which ends the run.
            debug.Post(context);
            Assert.Empty(context.CallStack);
        }
    }
}
