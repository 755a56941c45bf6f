/*
 * Runs the generator's entry points that reach the server or another client, and checks what they
 * leave behind. The evidence is the request arguments the test server recorded, the sender IDs
 * broadcast through the MVVM Light default messenger, or the procedures queued for a named user.
 * Where a run ends in a step that needs the WPF client, it goes through StopsAtWpfStep. The
 * assertions after that call then cover only what happened before the run halted.
 */
using System;
using Server = BoardServerInterface.BoardServerInterface;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BoardBaseClasses;
using BoardSharedStructures;
using GalaSoft.MvvmLight.Messaging;
using Procedures.Action;
using ViewModelUtils;
using Xunit;

namespace Procedures.Tests
{
    public class ClientTests : TestBase
    {
        /// <summary>
        /// The list fills as messages arrive, so it is read after the procedure has run.
        /// Unregistering this instance first keeps a repeated call from leaving an earlier handler
        /// adding to an older list.
        /// </summary>
        List<Guid> ReceivedSenders()
        {
            var received = new List<Guid>();
            Messenger.Default.Unregister<ProcedureStepAddressedMessage>(this);
            Messenger.Default.Register<ProcedureStepAddressedMessage>(this, m => received.Add(m.SenderID), true);
            return received;
        }

        [Fact]
        public void BeamProcedureRunsThePredictionThenTellsTheSender()
        {
            List<Guid> received = ReceivedSenders();
            Guid sender = Guid.NewGuid();
            AutomaticProcedureGenerator.ExecuteBeamProcedure(new BeamScenarioModel(), true, Db, sender);
            Assert.Equal(new object[] { Db, "Beam Predictive", Environment.UserName, true, true, true }, Last("BeamPredictive").Arguments);
            // Exactly one message is expected, and it carries the ID passed in, so the sender is
            // told once.
            Assert.Equal(new[] { sender }, received);
        }

        [Fact]
        public void BeamClusteringTellsTheSenderBeforeItsMessage()
        {
            List<Guid> received = ReceivedSenders();
            Guid sender = Guid.NewGuid();
            // The closing message box needs WPF.
            StopsAtWpfStep(() => AutomaticProcedureGenerator.ExecuteBeamClusteringProcedure(new BeamClusteringModel(), Db, sender));
            // The message box at the end is never reached, yet the sender's message is already
            // there, so it is sent before that box.
            Assert.Equal(new object[] { Db, "Beam Clustering", Environment.UserName, true, true }, Last("BeamClustering").Arguments);
            Assert.Equal(new[] { sender }, received);
        }

        [Fact]
        public void BackupAndRestoreAskTheServerForTheirDatabase()
        {
            // Each ends in client steps that need WPF.
            StopsAtWpfStep(() => AutomaticProcedureGenerator.ExecuteBackupDatabaseProcedure(Db));
            // The restore name is a prefix, the "@@" separator and the database name. The
            // assertion below shows the request passes it on unchanged.
            StopsAtWpfStep(() => AutomaticProcedureGenerator.ExecuteRestoreDatabaseProcedure("2026-12-01 10-00-00-000@@" + Db));
            // Requests are compared as text and in order, so the backup must be asked for before
            // the restore. Each request carries its action label and the current OS user.
            Assert.Equal(new[] { "BackupDatabase(Sales, Backup, " + Environment.UserName + ")", "RestoreDatabase(2026-12-01 10-00-00-000@@Sales, Restore, " + Environment.UserName + ")" },
                Server.Requests.Select(r => r.ToString()));
        }

        [Fact]
        public void DbVerifyAsksWithTheOptimizeFlagAndHandsItsMessageToTheManager()
        {
            // From the database manager, the verify view it refreshes needs WPF.
            StopsAtWpfStep(() => AutomaticProcedureGenerator.ExecuteDBVerifyProcedure(Db, true));
            Assert.Equal(new object[] { Db, "DB Verify", Environment.UserName, true }, Last("DBVerify").Arguments);

            // Calling Execute directly, without the generator, lets the test inspect the
            // response's next action and the call stack.
            var next = new CrawlerScanAction();
            var verify = new DBVerifyAction { DatabaseName = Db, IsRunningFromDBManager = true };
            var context = new ProcedureContext { Procedure = NewProcedure(verify, next), User = "tester" };
            ProcedureActionResponse response = verify.Execute(context);
            // The text has the same form as a recorded request, with the optimize flag False
            // because this step sets none. The step that followed verify in the procedure is
            // pushed on the call stack, so it still runs after the manager's view.
            Assert.Equal("DBVerify(Sales, Test, tester, False)", ((DBManagerVerifyAction)response.NextAction).VerifyMessage);
            Assert.Same(next, context.CallStack.Single());

            // Without the manager flag, no manager step is inserted, and the following step comes
            // back directly as the next action.
            verify.IsRunningFromDBManager = false;
            Assert.Same(next, verify.Execute(context).NextAction);
        }

        [Fact]
        public void MessageToAClientGoesToItsUserAndDoesNotRunHere()
        {
            AutomaticProcedureGenerator.ExecuteSendMessageToClient("bob", "Closing soon", false);
            AutomaticProcedureGenerator.ExecuteSendMessageToClient("bob", "Bye", true);
            // Each delivered procedure is flattened to the steps of its single group; Single fails
            // if a procedure holds more or fewer than one group.
            List<List<ISimpleAction>> delivered = Server.DeliveredProcedures["bob"]
                .Select(p => p.AdvancedObservableDataModel.ObservableDataModel.Single().AdvancedObservableDataModel.ObservableDataModel.ToList()).ToList();
            Assert.Equal("Closing soon", ((ShowMessageAction)delivered[0].Single()).Message);
            // The second call passes true, and its procedure adds a DisconnectAction after the
            // message.
            Assert.Equal(new[] { typeof(ShowMessageAction), typeof(DisconnectAction) }, delivered[1].Select(s => s.GetType()));
        }

        [Fact]
        public void TicketSnapshotNeedsALicence()
        {
            // A new empty base folder lets the last assertion prove that the step wrote nothing.
            BoardSettings.BasePath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            BoardContext.Current.IsAdministrator = true;
            AutomaticProcedureGenerator.ExecuteTicketSnapshot(new List<string> { Db }, "c.cps", "Home", null);
            // Even for an administrator the snapshot makes no server request here.
            Assert.Empty(Server.Requests);
            Assert.Empty(Directory.GetFileSystemEntries(BoardSettings.BasePath));
        }
    }
}
