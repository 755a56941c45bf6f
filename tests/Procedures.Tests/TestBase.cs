/*
 * Base class for the procedure tests. Its constructor resets the static Server and
 * BoardContext.Current, then registers a "Sales" dictionary with two cubes and two entities. The
 * helpers wrap steps in a Procedure holding one ActionsGroup, run it through ServerProcedureRunner
 * as "tester" and read back the recorded Server.Requests. Because Server and BoardContext.Current
 * are shared static state, the assembly attribute turns off parallel test runs so that requests
 * from different tests do not mix.
 */
using System.Collections.Generic;
using Server = BoardServerInterface.BoardServerInterface;
using System.Linq;
using BoardBaseClasses;
using BoardServerInterface;
using BoardSharedStructures;
using Procedures;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Procedures.Tests
{
    /// <summary>
    /// A fresh server stand-in holding the database "Sales", and a client context.
    /// </summary>
    public abstract class TestBase
    {
        protected const string Db = "Sales";

        protected TestBase()
        {
            Server.Reset();
            BoardContext.Current = new BoardContext();
            // "qty" has VarianceModeEnum.Absolute for the variance clear test, and entity 2's
            // Extended name "Product" produces the default "Entity Product.txt".
            Server.Databases[Db] = new DataDictionary
            {
                Cubes = { new Cube { Name = "amount", Extended = "Amount" }, new Cube { Name = "qty", Extended = "Quantity", VarianceMode = VarianceModeEnum.Absolute } },
                Entities =
                {
                    { 1, new Entity { Idx = 1, Extended = "Region", Description = "Region", Elements = { "North", "South", "East" } } },
                    { 2, new Entity { Idx = 2, Extended = "Product", Description = "Product", Elements = { "Bike", "Car" } } }
                }
            };
        }

        protected static DataDictionary Dictionary => Server.Databases[Db];

        protected static Procedure NewProcedure(params ISimpleAction[] steps)
        {
            // Description "Test" becomes the second argument of most requests, and DefaultDatabase
            // supplies the database for steps that set none.
            var procedure = new Procedure { Name = "P", Description = "Test", DefaultDatabase = Db };
            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(Group(steps));
            return procedure;
        }

        protected static ActionsGroup Group(params ISimpleAction[] steps)
        {
            var group = new ActionsGroup();
            foreach (ISimpleAction step in steps)
            {
                group.AdvancedObservableDataModel.ObservableDataModel.Add(step);
            }
            return group;
        }

        protected static ProcedureContext Run(Procedure procedure, ClientFilters filters = null)
        {
            var runner = new ServerProcedureRunner(procedure);
            runner.Context.User = "tester";
            // When no filters are passed, an empty ClientFilters is used.
            runner.Context.Filters = filters ?? new ClientFilters();
            // The procedure's single group is pushed onto the context's call stack before Run is
            // called.
            runner.Context.CallStack.Push(procedure.AdvancedObservableDataModel.ObservableDataModel[0]);
            runner.Run();
            return runner.Context;
        }

        protected static ProcedureContext Run(params ISimpleAction[] steps) => Run(NewProcedure(steps));

        /// <summary>
        /// The run reached a client step, which needs the WPF assemblies that are missing here.
        /// </summary>
        protected static void StopsAtWpfStep(System.Action run)
        {
            Assert.StartsWith("Could not load file or assembly 'Presentation", Assert.Throws<System.IO.FileNotFoundException>(run).Message);
        }

        /// <summary>
        /// LINQ's Last throws InvalidOperationException when no request with that method name was
        /// recorded.
        /// </summary>
        protected static ServerRequest Last(string method) => Server.Requests.Last(r => r.Method == method);

        protected static List<string> Methods => Server.Requests.Select(r => r.Method).ToList();

        protected static ClientFilters Filters(params UserSelection[] selections)
        {
            var filters = new ClientFilters();
            // The selections are stored only under "Sales".
            filters.Selections[Db] = selections.ToList();
            return filters;
        }

        protected static UserSelection Selection(int entityIdx, params int[] elements)
        {
            // Each selection uses Refine mode and wraps every given element index in its own
            // UserSelectionElement.
            var selection = new UserSelection(entityIdx, UserSelectionMode.Refine);
            selection.ElementsList.AddRange(elements.Select(e => new UserSelectionElement(e)));
            return selection;
        }
    }
}
