/*
 * Runs a sample procedure against the one database named on the command line. It registers a data
 * dictionary holding one cube under that name and builds one action group of five server actions,
 * listed from the exclusive lock to the unlock. It wraps the group in a procedure and runs it
 * through a ServerProcedureRunner as the current user. Last, it prints each request the server
 * interface recorded.
 */
using System;
using BoardSharedStructures;
using Procedures;
using Procedures.Action;
using Server = BoardServerInterface.BoardServerInterface;

/// <summary>
/// A host's part: gives the server one database, runs a procedure of server steps on it and
/// prints the requests the server received.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: ProcedureHost.exe DATABASE");
            // Exit code 2 marks wrong usage, and 0 follows a completed run.
            return 2;
        }
        string database = args[0];
        var cube = new Cube { Name = "amount", Extended = "Amount" };
        // The indexer assignment replaces any dictionary already registered under this name
        // instead of throwing.
        Server.Databases[database] = new DataDictionary { Cubes = { cube } };

        var group = new ActionsGroup();
        group.AdvancedObservableDataModel.ObservableDataModel.Add(new ExclusiveLockAction { DatabaseName = database });
        group.AdvancedObservableDataModel.ObservableDataModel.Add(new CubeAlignAction(database, cube) { Version = 1 });
        group.AdvancedObservableDataModel.ObservableDataModel.Add(new ExtractCubeAction(database, cube) { Version = 1 });
        group.AdvancedObservableDataModel.ObservableDataModel.Add(new SaveDatabaseToDiskAction { DatabaseName = database });
        group.AdvancedObservableDataModel.ObservableDataModel.Add(new ExclusiveUnlockAction { DatabaseName = database });
        var procedure = new Procedure { Name = "host", Description = "Nightly", DefaultDatabase = database };
        procedure.AdvancedObservableDataModel.ObservableDataModel.Add(group);

        var runner = new ServerProcedureRunner(procedure);
        runner.Context.User = Environment.UserName;
        runner.Context.CallStack.Push(group);
        runner.Run();

        foreach (var request in Server.Requests)
        {
            Console.WriteLine(request);
        }
        return 0;
    }
}
