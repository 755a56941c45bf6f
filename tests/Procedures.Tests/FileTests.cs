/*
 * Tests the steps that touch the file system or start processes: client commands, the ticket
 * snapshot zip, XML export of layout rows, and the capsule's procedure checks. xUnit creates a new
 * instance for each test, so each test gets its own temp folder. That folder is the base path and
 * the current directory while the test runs. Steps that use relative paths therefore write into
 * it, and Dispose deletes it afterwards. The snapshot runs in a second application domain whose
 * entry point is Main.
 */
using System;
using Server = BoardServerInterface.BoardServerInterface;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using BoardBaseClasses;
using BoardCapsuleManager;
using BoardSharedStructures;
using Ionic.Zip;
using Procedures.Action;
using Xunit;

namespace Procedures.Tests
{
    public class FileTests : TestBase, IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so the starting directory is
        /// captured before the constructor changes it.
        /// </summary>
        readonly string m_Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        readonly string m_StartFolder = Environment.CurrentDirectory;

        public FileTests()
        {
            BoardSettings.BasePath = m_Folder;
            Environment.CurrentDirectory = m_Folder;
        }

        public void Dispose()
        {
            // The current directory is moved out of the folder before the folder is deleted.
            Environment.CurrentDirectory = m_StartFolder;
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void ClientCommandRunsAProcessWithTheContextValues()
        {
            // @user and @database are replaced with the context's values, giving "tester Sales".
            // With AsynchronousExecution false the run waits for the command, so the file exists
            // straight away.
            Run(new ClientCommandAction { DatabaseName = Db, ClientCommand = "echo @user @database > sync.txt", AsynchronousExecution = false });
            Assert.Equal("tester Sales", File.ReadAllText(Path.Combine(m_Folder, "sync.txt")).Trim());

            string later = Path.Combine(m_Folder, "async.txt");
            // The default is asynchronous, so the run returns before the one-second sleep is over
            // and the file is still missing. The loop then waits up to 100 × 100 ms = 10 s for it
            // to appear.
            Run(new ClientCommandAction { DatabaseName = Db, ClientCommand = "sleep 1; echo done > async.txt" });
            Assert.False(File.Exists(later));
            for (int i = 0; i < 100 && !File.Exists(later); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(later));
        }

        [Fact]
        public void TicketSnapshotZipsDatabasesCapsuleAndLogs()
        {
            // Builds one database folder holding one file, and one capsule file, under the fixed
            // directories the capsule manager reads.
            Directory.CreateDirectory(BoardCapsuleManager.BoardCapsuleManager.DATABASE_DIR + Db + ".hbmp");
            File.WriteAllText(BoardCapsuleManager.BoardCapsuleManager.DATABASE_DIR + Db + ".hbmp/cubes.dat", "data");
            Directory.CreateDirectory(BoardCapsuleManager.BoardCapsuleManager.CAPSULE_DIR);
            File.WriteAllText(BoardCapsuleManager.BoardCapsuleManager.CAPSULE_DIR + "Main.cps", "capsule");

            // The step names the host program in the zip: it runs in a domain of its own whose
            // entry is Main below.
            AppDomain.CreateDomain("host").ExecuteAssembly(typeof(FileTests).Assembly.Location, new[] { m_Folder });

            // The zip's name ends with the capsule name; Single fails unless exactly one file
            // matches.
            string zipFile = Directory.GetFiles(BoardCapsuleManager.BoardCapsuleManager.BOARD_DIR, "*Main.zip").Single();
            using (ZipFile zip = ZipFile.Read(zipFile))
            {
                // Entries are sorted ordinally, so the order they were added to the zip does not
                // affect the check.
                Assert.Equal(new[] { "CPS/Main.cps", "DB/Sales.hbmp/cubes.dat", "error-log.txt", "metadata.txt", "screenshot.png" },
                    zip.Entries.Where(e => !e.IsDirectory).Select(e => e.FileName).OrderBy(n => n, StringComparer.Ordinal));
                var metadata = new StreamReader(zip["metadata.txt"].OpenReader()).ReadToEnd();
                Assert.Contains("Current screen: Home", metadata);
            }
        }

        /// <summary>
        /// Statics are per application domain, so the folder arrives as an argument and is set
        /// again here before the snapshot step runs.
        /// </summary>
        public static void Main(string[] args)
        {
            BoardSettings.BasePath = args[0];
            // The ScreenName given here is what the metadata reports as the current screen.
            Run(new SaveCapsuleAndDBAction { Databases = new[] { Db }, CpsPath = "Main.cps", ScreenName = "Home", ErrorLog = "boom", MonitorSnapshot = new byte[] { 1 } });
        }

        [Fact]
        public void XmlExportWritesTheSelectedRowsFlatOrGrouped()
        {
            // Four rows over entities 1 and 2. The third entity-1 element appears only in the last
            // row, with amount 8.
            Server.LayoutRows[Db] = new List<LayoutRow>
            {
                new LayoutRow { Elements = { { 1, 1 }, { 2, 1 } }, Amounts = { { "amount", 1 } } },
                new LayoutRow { Elements = { { 1, 1 }, { 2, 1 } }, Amounts = { { "amount", 2 } } },
                new LayoutRow { Elements = { { 1, 2 }, { 2, 2 } }, Amounts = { { "amount", 4 } } },
                new LayoutRow { Elements = { { 1, 3 }, { 2, 2 } }, Amounts = { { "amount", 8 } } }
            };
            var layout = new CoreLayout { DatabaseName = Db, Entities = { 1, 2 }, Blocks = { { "a", new InfocubeBlock { CubeName = "amount" } } } };
            string flat = Path.Combine(m_Folder, "flat.xml"), grouped = Path.Combine(m_Folder, "grouped.xml");

            // Both exports run with entity 1 limited to elements 1 and 2, so the row with amount 8
            // is left out.
            Run(NewProcedure(new XMLExportAction { CoreLayout = layout, FilePath = flat }, new XMLExportAction { CoreLayout = layout, FilePath = grouped, Grouped = true }),
                Filters(Selection(1, 1, 2)));

            // Turns each Row element into its child elements as "name=value", joined by "|" in
            // document order.
            Func<string, string[]> rows = file => XElement.Load(file).Elements("Row").Select(r => string.Join("|", r.Elements().Select(e => e.Name + "=" + e.Value))).ToArray();
            Assert.Equal(new[] { "Region=North|Product=Bike|amount=1", "Region=North|Product=Bike|amount=2", "Region=South|Product=Car|amount=4" }, rows(flat));
            // Grouping merges rows with the same elements and sums their amounts, so North/Bike
            // gives 1 + 2 = 3.
            Assert.Equal(new[] { "Region=North|Product=Bike|amount=3", "Region=South|Product=Car|amount=4" }, rows(grouped));
        }

        [Fact]
        public void CapsuleProceduresMustBeTheReferencedOneAndMissingOnesLoadAsNull()
        {
            var reference = new CoreProcedure { Name = "p1", Description = "Nightly", DefaultDatabase = Db, ProcedureType = ProcedureType.Database, PreviousFileLocation = "x/p1.bpr" };
            // The loaded procedure must have the reference's name: "p1" passes and "p2" throws.
            CapsuleManager.CheckDatabaseProcedure(null, reference, new Procedure { Name = "p1" });
            Assert.Throws<BoardServerException>(() => CapsuleManager.CheckDatabaseProcedure(null, reference, new Procedure { Name = "p2" }));

            Assert.Null(CapsuleManager.LoadProcedure(null, reference));
            // LoadProcedure returns null when the server has no such procedure. It asks for the
            // file under "Procedures/" with the file name from the previous location, so
            // "x/p1.bpr" becomes "Procedures/p1.bpr".
            Assert.Equal(new object[] { Db, "Procedures/p1.bpr" }, Last("LoadDatabaseProcedure").Arguments);
        }
    }
}
