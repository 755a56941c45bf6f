/*
 * Each test builds one or more steps against the "Sales" dictionary from TestBase and runs them
 * through Run. It then checks what reached Server.Requests, either as the argument array of
 * Last(method) or as each request's ToString text. TestBase's constructor resets Server before
 * every test, so Requests holds only the current test's calls, and tests comparing the whole list
 * depend on step order. Several tests change a property and run the same step again, so Last picks
 * the second call. Failure cases check the BoardServerException message.
 */
using System;
using Server = BoardServerInterface.BoardServerInterface;
using System.Collections.Generic;
using System.Linq;
using BoardBaseClasses;
using BoardSharedStructures;
using BoardSharedStructures.FastTrack;
using BoardUtilities;
using Procedures.Action;
using Xunit;

namespace Procedures.Tests
{
    public class ServerStepTests : TestBase
    {
        [Fact]
        public void ExtractCubeSendsTheCubeVersionAndExpandedFile()
        {
            // With no OutputFile set, Version 2 derives "Amount v2.txt" from the cube's Extended
            // name "Amount" plus "v2".
            var step = new ExtractCubeAction(Db, Dictionary.GetCube("amount")) { Version = 2 };
            Run(step);
            // Order is database, the procedure description "Test" set in NewProcedure, the user
            // "tester" set in Run, then the cube name, the version as a short, the file name and
            // two flags.
            Assert.Equal(new object[] { Db, "Test", "tester", "amount", (short)2, "Amount v2.txt", true, false }, Last("ExtractCube").Arguments);
            // @database and @user are replaced with "Sales" and the run's user, giving
            // "out/Sales-tester.txt" at index 5.
            step.OutputFile = "out/@database-@user.txt";
            Run(step);
            Assert.Equal("out/Sales-tester.txt", Last("ExtractCube").Arguments[5]);
        }

        [Fact]
        public void ExtractAllCubesSendsVersionsAndFloatingPoint()
        {
            Run(new ExtractAllCubesAction { DatabaseName = Db, AllVersions = true, AllFloatingPoint = false, OutputFile = "@user" });
            // "@user" expands to "tester". AllVersions is true and AllFloatingPoint is false, so
            // the floating-point flag is sent before the versions flag.
            Assert.Equal(new object[] { Db, "Test", "tester", "tester", false, true }, Last("ExtractAllCubes").Arguments);
        }

        [Fact]
        public void ExtractEntityNeedsAnOutputName()
        {
            var step = new ExtractEntityAction(Dictionary.GetEntity(2)) { DatabaseName = Db, TabDelimited = true };
            Run(step);
            // The entity goes out by its index 2. The default name comes from its Extended name
            // "Product", and TabDelimited is the last argument.
            Assert.Equal(new object[] { Db, "Test", "tester", 2, "Entity Product.txt", true }, Last("ExtractEntity").Arguments);
            step.OutputFile = "";
            // Clearing the name makes the run throw with this message instead of sending an empty
            // file name.
            Assert.Equal("Output filename cannot be empty.", Assert.Throws<BoardServerException>(() => Run(step)).Message);
        }

        [Fact]
        public void CubeAlignSendsCubeVersionAndBoost()
        {
            Run(new CubeAlignAction(Db, Dictionary.GetCube("amount")) { Version = 1, UseFiltersOnAlign = true });
            // RamBoosterLevel.none is sent although the step never sets it, and UseFiltersOnAlign
            // comes last.
            Assert.Equal(new object[] { Db, "Test", "tester", "amount", (short)1, RamBoosterLevel.none, true }, Last("AlignCube").Arguments);
        }

        [Fact]
        public void ClearCubeClearsAVarianceCubeThroughTheServerService()
        {
            // "amount" has no variance mode, while "qty" is registered with
            // VarianceModeEnum.Absolute in TestBase, so the two steps take different paths.
            Run(new ClearCubeAction(Db, Dictionary.GetCube("amount")) { UseFiltersOnClear = true }, new ClearCubeAction(Db, Dictionary.GetCube("qty")));
            Assert.Equal(new object[] { Db, "Test", "tester", "amount", true }, Last("ClearCube").Arguments);
            // The variance cube goes out as ClearVariance carrying only the database, the cube and
            // the mode, with no user or filter flag.
            Assert.Equal(new object[] { Db, "qty", VarianceModeEnum.Absolute }, Last("ClearVariance").Arguments);
            // Only one ClearCube request exists, so "qty" is not also cleared through ClearCube.
            Assert.Single(Server.Requests, r => r.Method == "ClearCube");
        }

        [Fact]
        public void ClearCubesAndClearEntitySendTheirTargets()
        {
            Run(new ClearCubesAction(Db, new List<string> { "amount", "qty" }), new ClearEntityAction(Db, Dictionary.GetEntity(1)));
            // ToString joins the arguments with commas and prints list arguments in brackets, so
            // the two cube names appear as [amount, qty].
            Assert.Equal("ClearCubes(Sales, Test, tester, [amount, qty], False)", Last("ClearCubes").ToString());
            Assert.Equal(new object[] { Db, "Test", "tester", 1 }, Last("ClearEntity").Arguments);
        }

        [Fact]
        public void AsciiReadPrefersNewPathAndSendsTheReadAllMarkerAsAll()
        {
            // The Path is the READALLFILES marker of AsciiDataReadProtocol, and the request shows
            // it as "all" at index 5.
            var step = new ASCIIDataReaderAction { DatabaseName = Db, ProtocolIdx = 3, File = new DataReaderFile { Path = AsciiDataReadProtocol.READALLFILES } };
            Run(step);
            Assert.Equal(new object[] { Db, "Test", "tester", 3, DataReadProtocolType.ASCII, "all", false, false, false }, Last("DataRead").Arguments);
            // A NewPath takes precedence over File.Path and is expanded like output names, giving
            // "in/tester.csv".
            step.NewPath = "in/@user.csv";
            Run(step);
            Assert.Equal("in/tester.csv", Last("DataRead").Arguments[5]);
        }

        [Fact]
        public void SqlSapAndConnectorReadsSendTheirProtocolType()
        {
            Run(new SQLDataReaderAction { DatabaseName = Db, ProtocolIdx = 1, OnErrorStop = true },
                new SAPDataReaderAction { DatabaseName = Db, ProtocolIdx = 2, Parameter = "p" },
                new BoardConnectorDataReaderAction { DatabaseName = Db, ProtocolIdx = 3, UseFiltersOnDataRead = true });
            // The SAP step goes out with type ASCII and its Parameter "p" in the path slot.
            // OnErrorStop fills the first flag and UseFiltersOnDataRead the third, and the list
            // holds exactly these three requests in step order.
            Assert.Equal(new[]
            {
                "DataRead(Sales, Test, tester, 1, SQL, null, True, False, False)",
                "DataRead(Sales, Test, tester, 2, ASCII, p, False, False, False)",
                "DataRead(Sales, Test, tester, 3, BOARDCONNECTOR, null, False, False, True)"
            }, Server.Requests.Select(r => r.ToString()));
        }

        [Fact]
        public void ReadDetailTakesTheProtocolNameAndClearsItWhenTheLookupFails()
        {
            // Protocols for "Sales" are registered here, so index 1 and index 2 resolve to titles
            // while index 9 does not.
            Server.Protocols[Db] = new List<DataReadProtocol> { new AsciiDataReadProtocol { Idx = 1, Title = "Sales file" }, new ODBCDataReadProtocol { Idx = 2, Title = "Orders" } };
            var ascii = new ASCIIDataReaderAction { DatabaseName = Db, ProtocolIdx = 1 };
            var sql = new SQLDataReaderAction { DatabaseName = Db, ProtocolIdx = 2, UseFiltersOnDataRead = true };
            // The detail is the protocol Title. The SQL step adds " (use current selection)"
            // because UseFiltersOnDataRead is set.
            Assert.Equal("Sales file", ascii.RefreshActionDetail(null, Dictionary));
            Assert.Equal("Orders (use current selection)", sql.RefreshActionDetail(null, Dictionary));

            var missing = new SQLDataReaderAction { DatabaseName = Db, ProtocolIdx = 9 };
            missing.RefreshActionDetail(null, Dictionary);
            // Index 9 matches no registered protocol, and ProtocolName ends up as an empty string
            // rather than a stale title.
            Assert.Equal(string.Empty, missing.ProtocolName);
        }

        [Fact]
        public void CreateDataMartSendsItsModeAndPathOnlyWhenUsed()
        {
            Run(new CreateDataMartAction { DatabaseName = Db, Entity = new EntityParameter(Dictionary.GetEntity(1)), YearFrom = 2020, YearTo = 2021, DataMartPath = "marts" });
            // Only the entity mode is used here. The request carries entity index 1 and the two
            // years, and the DataMartPath "marts" does not appear in it.
            Assert.Equal("CreateDataMart(Test, tester, Sales, False, 1, 2020, 2021, null, null, [], False)", Last("CreateDataMart").ToString());
        }

        [Fact]
        public void CrawlerScanThenPostScanSetsTheClientFlag()
        {
            // Called directly rather than through Run, so the user is Environment.UserName and the
            // description is the fixed "Crawler scan".
            AutomaticProcedureGenerator.ExecuteCrawlerScan(Db, false);
            Assert.Equal(new object[] { Db, "Crawler scan", Environment.UserName, false }, Last("CrawlerScan").Arguments);
            // After the scan, the client context's CrawlerStatus is set to Yellow.
            Assert.Equal(CrawlerStatusEnum.Yellow, BoardContext.Current.CrawlerStatus);
        }

        /// <summary>
        /// Maps block "a" to cube "amount" and "b" to "qty", sets the target letter and expression,
        /// and returns the same step so it can be passed straight to Run.
        /// </summary>
        static DataFlowAction DataFlow(DataFlowAction step, string target, string expression)
        {
            step.DatabaseName = Db;
            step.DataFlowLayout.CoreLayout.Blocks["a"] = new InfocubeBlock { CubeName = "amount" };
            step.DataFlowLayout.CoreLayout.Blocks["b"] = new InfocubeBlock { CubeName = "qty" };
            step.DataFlowLayout.TargetLetter = target;
            step.DataFlowLayout.Expression = expression;
            return step;
        }

        [Fact]
        public void DataFlowSendsTheExpressionOnTheTargetAndClearsIt()
        {
            DataFlowAction step = DataFlow(new DataFlowAction(), "b", "a*2");
            Run(step, DataFlow(new DataFlowActionNew(), "a", "b+1"));
            // The request shows the target block and its expression in braces. The last flag is
            // True for DataFlowAction and False for DataFlowActionNew.
            Assert.Equal(new[] { "DataFlow(Sales, {b: a*2}, False, False, True)", "DataFlow(Sales, {a: b+1}, False, False, False)" }, Server.Requests.Select(r => r.ToString()));
            // After the run, the target block's Algorithm is null, so the expression is not left
            // on the layout.
            Assert.Null(step.DataFlowLayout.GetBlockBasedOnLetter("b").Algorithm);
        }

        [Fact]
        public void DataFlowRefusesAMissingTargetAnEmptyExpressionAndUnknownBlocks()
        {
            // "c" has no block, "" is an empty expression, and "b+c" refers to block c, which does
            // not exist; each case gets its own message.
            Assert.Equal("Unable to find target block.", Assert.Throws<BoardServerException>(() => Run(DataFlow(new DataFlowActionNew(), "c", "a"))).Message);
            Assert.Equal("Invalid dataflow expression.", Assert.Throws<BoardServerException>(() => Run(DataFlow(new DataFlowActionNew(), "a", ""))).Message);
            Assert.Equal("This dataflow isn't executable.", Assert.Throws<BoardServerException>(() => Run(DataFlow(new DataFlowActionNew(), "a", "b+c"))).Message);
            // None of the three refused dataflows sent a request.
            Assert.Empty(Server.Requests);
        }

        [Fact]
        public void MdxSendsUnwrappedLists()
        {
            // The forced measures and base entities are held in StringWrapper objects, but the
            // request prints them as plain lists [m1] and [e1], next to the included-entities map
            // {A: [x]}.
            var step = new MdxAction { DatabaseName = Db, CubeName = "Sales", ConnectionName = "olap", ForcedMeasuresForSerialization = new[] { new StringWrapper { String = "m1" } } };
            step.ForcedBaseEntities.Add(new StringWrapper { String = "e1" });
            step.IncludedEntities["A"] = new List<string> { "x" };
            Run(step);
            Assert.Equal("Mdx(Sales, Test, tester, Sales, olap, True, True, True, [e1], 0, {A: [x]}, [m1], False, True, False, 0, False, 10, True, 0)", Last("Mdx").ToString());
        }

        [Fact]
        public void LockUnlockSaveReloadFastTrackAndValetSendTheirArguments()
        {
            // ExecuteValetAction sets no DatabaseName, yet its request carries "Sales", the
            // procedure's DefaultDatabase.
            Run(new ExclusiveLockAction { DatabaseName = Db },
                new SaveDatabaseToDiskAction { DatabaseName = Db, AllDatabases = true },
                new ReloadAllCubesAction { DatabaseName = Db, InputPath = "cubes" },
                new ReloadAllTreesAction { DatabaseName = Db, InputPath = "trees", DeleteASCIIFiles = true },
                new RunFastTrackAction { DatabaseName = Db, Configuration = new FastTrackConfiguration(), FileName = "ft.xml" },
                new ExecuteValetAction { FileToLoad = "v.txt", CubeReplace = true },
                new ExclusiveUnlockAction { DatabaseName = Db });
            // The unlock step is sent as ExclusiveLock with False, and the valet request has an
            // empty third argument and "utf-8" as its encoding.
            Assert.Equal(new[]
            {
                "ExclusiveLock(Sales, True, tester, Test)",
                "SaveDatabaseToDisk(Test, tester, Sales, True)",
                "ReloadAllCubes(Sales, Test, tester, True, False, cubes)",
                "ReloadAllTrees(Sales, Test, tester, True, True, trees)",
                "RunFastTrack(Test, tester, Sales, True, ft.xml)",
                "ExecuteValetProcedure(Sales, v.txt, , True, utf-8)",
                "ExclusiveLock(Sales, False, tester, Test)"
            }, Server.Requests.Select(r => r.ToString()));
        }

        [Fact]
        public void SelectEntityBasedOnCubeAsksTheServerOrFailsPlainly()
        {
            var step = new SelectEntityBasedOnCubeAction { DatabaseName = Db, Entity = new EntityParameter(Dictionary.GetEntity(1)), Cube = new CubeParameter(Dictionary.GetCube("amount")), KeepMode = true };
            Run(step);
            // KeepMode is the last argument; the flag before it is not set by the step and goes
            // out as false.
            Assert.Equal(new object[] { Db, "Test", "tester", 1, "amount", false, true }, Last("SelectBasedOnCube").Arguments);

            step.Cube = new CubeParameter { CubeName = "none" };
            // A cube that is not in the dictionary makes the run throw the empty-selection
            // message.
            Assert.Equal("This step returned an empty or invalid selection.", Assert.Throws<BoardServerException>(() => Run(step)).Message);
        }

        [Fact]
        public void GeneratedDataReadRunsAsciiConnectorThenSqlReads()
        {
            // The pair holds the ASCII protocols first and the ODBC protocols second. Index 2 is
            // an ASCII protocol marked BoardConnector.
            var queue = new TypedPair<List<AsciiDataReadProtocol>, List<ODBCDataReadProtocol>>(
                new List<AsciiDataReadProtocol> { new AsciiDataReadProtocol { Idx = 1, SelectedFile = new DataReaderFile { Path = "f.csv" } }, new AsciiDataReadProtocol { Idx = 2, BoardConnector = true, Log = true } },
                new List<ODBCDataReadProtocol> { new ODBCDataReadProtocol { Idx = 3, OnErrorStop = true } });
            // The last step refreshes the client's protocol list, which needs WPF.
            StopsAtWpfStep(() => AutomaticProcedureGenerator.ExecuteDataReadProcedure(queue, Db));
            // Requests sent before the run stops remain recorded, in the order ASCII, connector,
            // SQL. A null path concatenates as empty, giving the trailing space.
            Assert.Equal(new[] { "1 ASCII f.csv", "2 BOARDCONNECTOR ", "3 SQL " }, Server.Requests.Select(r => r.Arguments[3] + " " + r.Arguments[4] + " " + r.Arguments[5]));
        }
    }
}
