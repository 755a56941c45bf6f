/*
 * Builds small one-off procedures in code and hands them to ClientProcedureRunner.RunProcedure, so
 * client features such as data-entry triggers, snapshots, screen navigation, cube extraction and
 * alignment, DB verify, data reads, FastTrack, Beam, backup and restore reuse the same execution
 * path as user-defined procedures. Most methods follow one pattern: create a Procedure with a
 * fresh Guid name, a localized description, a default database and ExecuteAndForget behaviour,
 * fill a single ActionsGroup whose action order is the execution order, add that group, then run
 * it. The two Create methods only return the procedure, and their Execute counterparts run it. The
 * data-entry path instead loads an existing procedure and rewrites it through
 * UpdateProcedureForDataEntryTrigger before running it. The only shared state is the
 * TimeStampFormat constant, which the restore method uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;

using BoardClientLibrary;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using BoardBaseClasses;
using BoardSharedStructures.FastTrack;
using BoardSharedStructures.Security;

namespace Procedures.Action
{
    public static partial class AutomaticProcedureGenerator
    {        
        /// <summary>
        /// Only the length of this pattern is used, to strip an upload timestamp prefix from a
        /// database name. Every specifier in it (yyyy, MM, dd, HH, mm, ss, fff) has a fixed width,
        /// and '-', ' ' and '@' are copied literally, so a timestamp formatted with it has the same
        /// 25 characters as the pattern itself, "@@" included.
        /// </summary>
        private const string TimeStampFormat = @"yyyy-MM-dd HH-mm-ss-fff@@";       

        /// <summary>
        /// Esegue una procedura in seguito a un data entry
        /// </summary>
        /// <param name="cps">Cps corrente</param>
        /// <param name="cp">Procedure da eseguire</param>
        /// <param name="myContainer">Polimorfismo per AsyncTaskObservableCollection</param>
        /// <param name="dbName">Database di riferimento</param>
        /// <param name="changedCells">Celle alle quali applibare la procedura</param>
        /// <param name="filters">Filtri del client da utilizzare per costruire la procedura</param>
        /// <param name="entitiesByPage">LayoutEntities per ogni pagina del DataEntrySheet</param>
        public static void ExecuteDataEntryTrigger(Capsule cps, CoreProcedure cp, IATOContainer myContainer, String dbName, IEnumerable<DataEntryCell> changedCells, ClientFilters filters, List<LayoutEntityByPage> entitiesByPage)
        {
            // Any exception from loading, rewriting or running the procedure is caught and
            // discarded, so the caller gets no signal that the trigger did not run.
            try
            {
                // The loaded pair holds the Procedure in First. The String in Second is not used
                // here.
                TypedPair<Procedure, String> procedureAndXml = BoardCapsuleManager.CapsuleManager.LoadProcedure(cps, cp);

                // If the capsule manager returns no procedure, nothing is run.
                if (procedureAndXml == null)
                {
                    return;
                }

                // The update rewrites the loaded procedure in place. It gives it a new Guid name
                // and inserts at index 0 a group that saves the current selection. For each
                // changed cell it selects the cell's elements, jumps to the original first group
                // with GetBack and restores the saved selection, and it finally refreshes the
                // screen. It also refines the same filters object for each page entity. It reads
                // ObservableDataModel[0] before inserting, so a procedure with no groups throws,
                // and the try block above swallows that exception. The dictionary getter is passed
                // as a method group so it is only called when there are page entities.
                Procedure updatedProcedure = procedureAndXml.First.UpdateProcedureForDataEntryTrigger(dbName, changedCells, filters, entitiesByPage, BoardContext.Current.GetDataDictionary);             

                // The filters object passed here is the one just refined by the update call, so
                // the update must come before the run.
                ClientProcedureRunner.RunProcedure(updatedProcedure, filters, myContainer, false);
            }
            catch { }
        }
        /// <summary>
        /// Esegue procedura di snapshot dei DB caricati, cps. Invia il file su Blackboard.
        /// </summary>
        /// <param name="dbs">Database aperti</param>
        /// <param name="cpsPath">Percorso del cps</param>
        /// <param name="screenName">Nome dello screen visualizzato</param>
        /// <param name="monitorSnapshot">Array di byte dell'immagine dello schermo del client. Null se la funzionalità è stata disabilitata</param>
        public static void ExecuteTicketSnapshot(List<string> dbs, string cpsPath, string screenName, byte[] monitorSnapshot)
        {
            // The snapshot is only built for at least a Standard license, an administrator and a
            // non-empty database list. Otherwise the method returns without running anything.
            if (!LicenseUtils.IsAtLeast(LicenseType.Standard) || !BoardContext.Current.IsAdministrator || !dbs.Any())
                return;

            // The first open database becomes the procedure default and the database named on the
            // capsule-save and message actions. All databases are still saved and packaged.
            string database = dbs.First();
            
            // The path is built by plain concatenation with a backslash. A missing log file leaves
            // the log text as an empty string rather than failing.
            string logPath = BoardSettings.BasePath + @"\ErrorLog.txt";
            string log = String.Empty;

            if (File.Exists(logPath))
                log = File.ReadAllText(logPath);

            // ExecuteAndForget with no ProcedureWindowEnum set, unlike the DB verify and data read
            // procedures, which set NoProgress.
            Procedure procedure = new Procedure
            {
                Name = Guid.NewGuid().ToString(),
                Description = Localize.Me("Ticket Snapshot"),
                DefaultDatabase = database,
                ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget
            };

            ActionsGroup actionGroup = new ActionsGroup();

            // One SaveDatabaseToDiskAction per open database, added ahead of the capsule action so
            // they run before it in group order.
            foreach (var db in dbs)
            {
                actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new SaveDatabaseToDiskAction { DatabaseName = db });
            }
                                   
            // The single packaging action gets the capsule path, every database name, the whole
            // error log text, the screen name and the screenshot bytes. Per the parameter doc, the
            // bytes are null when the screenshot feature is disabled.
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new SaveCapsuleAndDBAction
            {
                CpsPath = cpsPath,
                DatabaseName = database,
                Databases = dbs.ToArray(),
                ErrorLog = log,
                ScreenName = screenName,
                MonitorSnapshot = monitorSnapshot
            });
            
            // The confirmation message is added last, so it runs after the saves and the packaging
            // action.
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new ShowMessageAction
            {                
                DatabaseName = database,
                MessageBoxImage = BoardMessageBoxImageEnum.Information,
                YesNoResponse = false,
                Message = "Snapshot completed."
            });

            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);

            // The procedure is run with null filters and no container.
            ClientProcedureRunner.RunProcedure(procedure, null, null, false);
        }

        /// <summary>
        /// Esegue procedura dil Crawler scan sul database corrente
        /// </summary>
        /// <param name="database">Database corrente</param>
        /// <param name="waitForJoin">True se il Crawler scan attende l'esecuzione di eventuali thread attivi</param>
        public static void ExecuteCrawlerScan(string database, bool waitForJoin)
        {
            // A procedure created for a single scan of the given database, identified only by its
            // fresh Guid name.
            Procedure procedure = new Procedure
            {
                Name = Guid.NewGuid().ToString(),
                Description = Localize.Me("Crawler scan"),
                DefaultDatabase = database,
                ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget
            };

            ActionsGroup actionGroup = new ActionsGroup();
            // waitForJoin is passed straight through. Per the parameter doc, true makes the scan
            // wait for running threads.
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new CrawlerScanAction
            {
                WaitForJoin = waitForJoin,
                DatabaseName = database
            });

            // The follow-up action is added after the scan on the same database, so it runs once
            // the scan action has finished in group order.
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new PostCrawlerScanAction
            {
                DatabaseName = database
            });

            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);

            // The procedure is run with null filters and no container.
            ClientProcedureRunner.RunProcedure(procedure, null, null, false);
        }

        /// <summary>
        /// Esegue procedura di apertura dello screen selezionato
        /// </summary>
        /// <param name="screenGuid">Guid dello screen da aprire</param>
        /// <param name="database">Database di riferimento</param>
        /// <param name="capsulePath">Capsule di riferimento</param>
        /// <param name="self">True se si sovrascrive la finestra corrente (azione di go to, non di drill)</param>
        public static void ExecuteGotoScreen(Guid screenGuid, String database, String capsulePath, Boolean self) 
        {
            // Exceptions while building or running the navigation are swallowed, so a failed go-to
            // leaves the current screen as it was and reports nothing.
            try
            {
                Procedure procedure = new Procedure
                {
                    Name = Guid.NewGuid().ToString(),
                    Description = Localize.Me("GotoScreen"),
                    DefaultDatabase = database,
                    ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget
                };

                // No DatabaseName is set on the action. The database reaches the procedure only
                // through DefaultDatabase. Self true replaces the current window (go to), and
                // false opens a new one (drill), per the parameter doc.
                GoToScreenAction goToScreenAction = new GoToScreenAction
                                                        {
                                                            CapsulePath = capsulePath,                                                            
                                                            GoToScreenID = screenGuid,
                                                            Self = self
                                                        };

                ActionsGroup actionGroup = new ActionsGroup();
                actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(goToScreenAction);

                procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);

                // Unlike most runs in this file, an empty ClientFilters is passed instead of null,
                // so the screen opens with no filters carried over.
                ClientProcedureRunner.RunProcedure(procedure, new ClientFilters(), null, false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Esegue procedura di apertura dello screen selezionato da un drilldown
        /// </summary>
        /// <param name="screenGuid">Guid dello screen da aprire</param>
        /// <param name="database">Database di riferimento</param>
        /// <param name="capsulePath">Capsule di riferimento</param>
        /// <param name="filters">Filtri applicati nel processo di drill</param>
        /// <param name="closeCurrentScreen">Provoca (da validare) la chiusura dello Screen attuale destinazione del drill.</param>
        /// <param name="applySelect">Se true, forza l'esecuzione dell'ApplySelection prima del refresh dello screen</param>
        public static void ExecuteGotoScreenFromDrilldown(Guid screenGuid, String database, String capsulePath, ClientFilters filters, Boolean closeCurrentScreen, Boolean applySelect)
        {
            // Exceptions are caught and discarded here as well.
            try
            {
                Procedure procedure = new Procedure
                {
                    Name = Guid.NewGuid().ToString(),
                    Description = Localize.Me("GotoScreenFromDrilldown"),
                    DefaultDatabase = database,
                    ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget
                };

                ActionsGroup actionGroup = new ActionsGroup();
                // Refresh on open is disabled because an explicit RefreshScreenAction is added at
                // the end of the group. That lets the optional ApplySelection run between opening
                // and refreshing, so the screen is drawn once with the drill selection already
                // applied.
                actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new GoToScreenAction
                                                                                    {
                                                                                        CapsulePath = capsulePath,                                                                                        
                                                                                        GoToScreenID = screenGuid,
                                                                                        DisableRefreshOnOpen = true,
                                                                                        Self = closeCurrentScreen,
                                                                                    });

                // The action's database is taken from procedure.DefaultDatabase, which is the
                // database argument.
                if (applySelect)
                    actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new ApplySelectionToScreenAction() { DatabaseName = procedure.DefaultDatabase});

                // The refresh always runs, whether or not applySelect added the selection step
                // before it.
                actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(new RefreshScreenAction());                

                procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);

                // The drill filters are handed to the runner, so the new screen is evaluated
                // against them.
                ClientProcedureRunner.RunProcedure(procedure, filters, null, false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Esegue la procedura custom di AllocationExtraction
        /// </summary>
        /// <param name="cube">cubo da estrarre</param>
        /// <param name="version">versione di riferimento per il cubo</param>
        /// <param name="databasename">database di riferimento</param>
        /// <param name="tabDelimited">True: genera un txt; False generea un dbf</param>
        public static void ExecuteCubeExtractionProcedure(Cube cube, short version, string databasename, bool tabDelimited)
        {
            // Builds the procedure with CreateCubeExtractionProcedure and runs it at once with
            // null filters and no container.
            Procedure cubeExtractionProcedure = CreateCubeExtractionProcedure(cube, version, databasename, tabDelimited);

            ClientProcedureRunner.RunProcedure(cubeExtractionProcedure, null, null, false);
        }

        /// <summary>
        /// Esegue la procedura di estrazione del cubo
        /// </summary>
        /// <param name="cube">cubo da estrarre</param>
        /// <param name="version">versione di riferimento per il cubo</param>
        /// <param name="databasename">database di riferimento</param>
        /// <param name="tabDelimited">True: genera un txt; False generea un dbf</param>
        /// <returns>Procedura per l'estrazione del cubo</returns>
        public static Procedure CreateCubeExtractionProcedure(Cube cube, short version, string databasename, bool tabDelimited)
        {
            // Created but not run here. Callers either run it through
            // ExecuteCubeExtractionProcedure or use the returned object themselves.
            Procedure cubeExtractionProcedure = new Procedure
                                                    {
                                                        Name = Guid.NewGuid().ToString(),
                                                        Description = Localize.Me("CubeExtraction"),
                                                        DefaultDatabase = databasename,
                                                        ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget
                                                    };

            // OutputFile is set to an empty string and FloatingPoint to true. TabDelimited chooses
            // between a txt output (true) and a dbf output (false), per the parameter doc.
            ExtractCubeAction extractCube = new ExtractCubeAction(databasename, cube)
                                                {
                                                    FloatingPoint = true,
                                                    Version = version,
                                                    OutputFile = String.Empty,
                                                    TabDelimited = tabDelimited
                                                };

            // The message text embeds cube.Extended. For a cube whose Extended is "Sales", it
            // reads "Cube Sales extracted."
            ShowMessageAction showMessage = new ShowMessageAction
                                                {
                                                    DatabaseName = databasename,
                                                    MessageBoxImage = BoardMessageBoxImageEnum.Information,
                                                    YesNoResponse = false,
                                                    Message = "Cube " + cube.Extended + " extracted."
                                                };

            // Extraction is added before the message, so the message follows the extraction in
            // group order.
            ActionsGroup actionGroup = new ActionsGroup();

            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(extractCube);
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(showMessage);
            cubeExtractionProcedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);
            // The procedure is returned unrun.
            return cubeExtractionProcedure;
        }


        /// <summary>
        /// Esegue la procedura custom di DBVerify
        /// </summary>
        /// <param name="databasename"> </param>
        /// <param name="optimize">True: ottimizza il database: genera un dbcleaned.zip con il database pulito (Impostazioni BlackBoardS).
        /// False: genera un dbverify.txt e non un dbverify.zip </param>
        public static void ExecuteDBVerifyProcedure(String databasename, Boolean optimize)
        {
            // NoProgress is set, so this run uses the NoProgress window setting instead of the
            // default.
            Procedure procedure = new Procedure
            {
                Name = Guid.NewGuid().ToString(),
                Description = Localize.Me("DB Verify"),
                DefaultDatabase = databasename,
                ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget,
                ProcedureWindowEnum = ProcedureWindowEnum.NoProgress
            };

            // IsRunningFromDBManager is always true here. Per the parameter doc, Optimize true
            // produces a cleaned database zip, and false produces a text report.
            DBVerifyAction verifyDB = new DBVerifyAction
                                          {
                                              DatabaseName = databasename,
                                              Optimize = optimize,
                                              IsRunningFromDBManager = true                                              
                                          };

            // There is no confirmation message, unlike backup, restore and the cube procedures.
            ActionsGroup actionGroup = new ActionsGroup();
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(verifyDB);
            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);

            // The procedure is run with null filters and no container.
            ClientProcedureRunner.RunProcedure(procedure, null, null, false);
        }

        /// <summary>
        /// Esegue la procedura custome di alignment di un cubo
        /// </summary>
        /// <param name="cube">Cubo da allineare</param>
        /// <param name="version">Versione di riferimento del cube</param>
        /// <param name="databasename">DB di rif.</param>
        public static void ExecuteCubeAlignmentProcedure(Cube cube, short version, string databasename)
        {
            // Runs the procedure built by CreateCubeVersionAlignmentProcedure, with null filters.
            Procedure cubeAlignmentProcedure = CreateCubeVersionAlignmentProcedure(cube, version, databasename);
            ClientProcedureRunner.RunProcedure(cubeAlignmentProcedure, null, null, false);
        }

        /// <summary>
        /// Crea la procedura di alignment di un cubo
        /// </summary>
        /// <param name="cube">Cubo da allineare</param>
        /// <param name="version">Versione di riferimento del cube</param>
        /// <param name="databasename">DB di rif.</param>
        /// <returns></returns>
        public static Procedure CreateCubeVersionAlignmentProcedure(Cube cube, short version, string databasename)
        {
            // Built and returned by this method without being run, for
            // ExecuteCubeAlignmentProcedure or another caller.
            Procedure cubeAlignmentProcedure = new Procedure
                                                   {
                                                       Name = Guid.NewGuid().ToString(),
                                                       Description = Localize.Me("CubeAlign"),
                                                       DefaultDatabase = databasename,
                                                       ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget
                                                   };

            // The alignment is fixed to no RAM boost and UseFiltersOnAlign false. The version
            // argument selects which cube version is aligned.
            CubeAlignAction cubeAlignment = new CubeAlignAction(databasename, cube)
                                                {
                                                    Version = version,
                                                    RAMBoost = RamBoosterLevel.NoBoost,
                                                    UseFiltersOnAlign = false
                                                };

            // The message embeds cube.Extended in the same way as the extraction message.
            ShowMessageAction showMessage = new ShowMessageAction
            {
                DatabaseName = databasename,
                MessageBoxImage = BoardMessageBoxImageEnum.Information,
                YesNoResponse = false,
                Message = "Cube " + cube.Extended + " aligned."
            };

            ActionsGroup actionGroup = new ActionsGroup();

            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(cubeAlignment);
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(showMessage);
            cubeAlignmentProcedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);
            // The procedure is returned unrun.
            return cubeAlignmentProcedure;
        }

        /// <summary>
        /// Esegue la procedura custom di Send message
        /// </summary>
        /// <param name="username">indirizzo (client) destinatario</param>
        /// <param name="message">tesro del messaggio</param>
        /// <param name="disconnect">se true disconnette il client dal server</param>
        public static void ExecuteSendMessageToClient(String username, string message, Boolean disconnect)
        {
            // No DefaultDatabase is set, and the window is Progress. The message is addressed to a
            // user rather than tied to a database.
            Procedure sendMessageProcedure = new Procedure
                                                 {
                                                     Name = Guid.NewGuid().ToString(),
                                                     Description = Localize.Me("SendMessageToClient"),
                                                     ProcedureWindowEnum = ProcedureWindowEnum.Progress,
                                                     ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget
                                                 };

            // DelegatedUser carries the username argument, so the message is aimed at that client
            // instead of the one running the procedure. No DatabaseName is given.
            ShowMessageAction showMessage = new ShowMessageAction
                                                {
                                                    MessageBoxImage = BoardMessageBoxImageEnum.Information,
                                                    YesNoResponse = false,
                                                    Message = message,
                                                    DelegatedUser = username
                                                };

            ActionsGroup actionGroup = new ActionsGroup();
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(showMessage);

            // The disconnect action is only appended when requested, and always after the message,
            // so the message comes first in group order.
            if (disconnect)
            {
                DisconnectAction disconnectPage = new DisconnectAction();
                actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(disconnectPage);
            }

            sendMessageProcedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);
            // This is the only run in the file whose last argument is true. Every other call
            // passes false.
            ClientProcedureRunner.RunProcedure(sendMessageProcedure, null, null, true);
        }
        /// <summary>
        /// Esegue la procedura di data read degli elementi selezionati
        /// </summary>
        /// <param name="executionQueue">Coda di esecuzione</param>
        /// <param name="databasename">Database su cui esguire l'azione</param>
        public static void ExecuteDataReadProcedure(TypedPair<List<AsciiDataReadProtocol>, List<ODBCDataReadProtocol>> executionQueue, String databasename)
        {
            // NoProgress window, like DB verify and FastTrack.
            Procedure procedure = new Procedure
            {
                Name = Guid.NewGuid().ToString(),
                Description = Localize.Me("DataRead"),
                DefaultDatabase = databasename,
                ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget,
                ProcedureWindowEnum = ProcedureWindowEnum.NoProgress
            };

            // Every read action goes into a single group, so the reads execute in the order they
            // are added.
            ActionsGroup actionGroup = new ActionsGroup();

            // All ASCII protocols are queued before any ODBC protocol, keeping each list's own
            // order.
            foreach (AsciiDataReadProtocol curProtocol in executionQueue.First)
            {
                ISimpleAction curAction;

                // The BoardConnector flag picks the action type. Only the ASCII reader gets File
                // from SelectedFile. The connector reader receives just the protocol index, log
                // and error settings.
                if (!curProtocol.BoardConnector)
                {
                    curAction = new ASCIIDataReaderAction
                    {
                        DatabaseName = databasename,
                        LogFileDo = curProtocol.Log,
                        OnErrorStop = curProtocol.OnErrorStop,
                        ProtocolIdx = curProtocol.Idx,
                        File = curProtocol.SelectedFile
                    };
                }
                else
                {
                    curAction = new BoardConnectorDataReaderAction
                    {
                        DatabaseName = databasename,
                        LogFileDo = curProtocol.Log,
                        OnErrorStop = curProtocol.OnErrorStop,
                        ProtocolIdx = curProtocol.Idx
                    };
                }

                actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(curAction);
            }

            // Each ODBC protocol becomes an SQL read action with the same log, stop-on-error and
            // index fields.
            foreach (ODBCDataReadProtocol curProtocol in executionQueue.Second)
            {
                SQLDataReaderAction curSqlAction = new SQLDataReaderAction
                {
                    DatabaseName = databasename,
                    LogFileDo = curProtocol.Log,
                    OnErrorStop = curProtocol.OnErrorStop,
                    ProtocolIdx = curProtocol.Idx
                };

                actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(curSqlAction);
            }

            // The protocol refresh is appended after every read action. It is present even when
            // both queues are empty, in which case it is the only action.
            RefreshDataReadProtocolsAction refreshProtocol = new RefreshDataReadProtocolsAction();
            
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(refreshProtocol);
            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);
            ClientProcedureRunner.RunProcedure(procedure, null, null, false);
        }

        /// <summary>
        /// Esegue la procedura di fast track partendo dalla selezione fatta a schermo.
        /// </summary>
        /// <param name="configuration">Configurazione del fast track.</param>
        /// <param name="dbName">Database in cui vengono salvate le proiezioni.</param>
        /// <param name="fileName">Nome del file di configurazinoe se presente</param>
        public static void ExecuteFastTrackProcedure(FastTrackConfiguration configuration, String dbName, String fileName)
        {
            // A null configuration returns without building or running anything. dbName and
            // fileName are not checked.
            if (configuration == null)
                return;

            Procedure procedure = new Procedure
            {
                Name = Guid.NewGuid().ToString(),
                Description = Localize.Me("FastTrack"),
                DefaultDatabase = dbName,
                ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget,
                ProcedureWindowEnum = ProcedureWindowEnum.NoProgress
            };
            ActionsGroup actionGroup = new ActionsGroup();

            // fileName is passed through as given. Per the parameter doc, it names the
            // configuration file when there is one.
            RunFastTrackAction fastTrackAction = new RunFastTrackAction
                {
                    Configuration = configuration,
                    FileName = fileName,
                    DatabaseName = dbName
                };

            // ShowAsNotification is false here, while backup and restore set it to true.
            ShowMessageAction showMessage = new ShowMessageAction
            {
                DatabaseName = dbName,
                MessageBoxImage = BoardMessageBoxImageEnum.Information,
                YesNoResponse = false,
                Message = "FastTrack completed.",                
                ShowAsNotification = false
            };

            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(fastTrackAction);
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(showMessage);
            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);
            // The procedure is run with null filters and no container.
            ClientProcedureRunner.RunProcedure(procedure, null, null, false);
        }

        /// <summary>
        /// Esegue la procedura di BeamPredictive in aggiornamento.
        /// </summary>
        /// <param name="beamScenario">Scenario interessato da modificare e rieseguire.</param>
        /// <param name="isForecastOnly">Indica se è in corso un forecast.</param>
        /// <param name="dbName">Database su cui viene eseguita la procedura.</param>
        /// <param name="senderId">SenderId del sender per Sendmessage, avvenuto al termine della procedura.</param>
        public static void ExecuteBeamProcedure(BeamScenarioModel beamScenario, bool isForecastOnly, String dbName, Guid senderId)
        {
            // A null scenario returns at once, so nothing is run.
            if (beamScenario == null)
                return;

            Procedure procedure = new Procedure
            {
                Name = Guid.NewGuid().ToString(),
                Description = Localize.Me("Beam Predictive"),
                DefaultDatabase = dbName,
                ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget,
                ProcedureWindowEnum = ProcedureWindowEnum.NoProgress
            };
            ActionsGroup actionGroup = new ActionsGroup();

            // UseScenarioSelect is always true. isForecastOnly is passed straight to the action.
            BeamPredictiveFromInterfaceAction beamPredictiveAction = new BeamPredictiveFromInterfaceAction
            {
                BeamScenario = beamScenario,
                DatabaseName = dbName,
                IsForecastOnly = isForecastOnly,
                UseScenarioSelect = true
            };
            // The addressed message carries senderId. Because it is added after the predictive
            // action, it marks the end of that step for the sender. No message box is added here,
            // unlike clustering.
            SendMessageAction installEndMessage = new SendMessageAction
            {
                Message = new ViewModelUtils.ProcedureStepAddressedMessage()
                             {
                                 SenderID = senderId
                             }
            };

            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(beamPredictiveAction);
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(installEndMessage);
            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);
            // The procedure is run with null filters and no container.
            ClientProcedureRunner.RunProcedure(procedure, null, null, false);
        }

        /// <summary>
        /// Esegue la procedura di BeamClustering in aggiornamento.
        /// </summary>
        /// <param name="beamClustering">Modello di partenza cui aggiornare le proiezioni.</param>
        /// <param name="dbName">Database su cui viene eseguita la procedura.</param>
        /// <param name="senderId">SenderId del sender per Sendmessage, avvenuto al termine della procedura.</param>
        public static void ExecuteBeamClusteringProcedure(BeamClusteringModel beamClustering, String dbName, Guid senderId)
        {
            // A null clustering model returns at once.
            if (beamClustering == null)
                return;

            Procedure procedure = new Procedure
            {
                Name = Guid.NewGuid().ToString(),
                Description = Localize.Me("Beam Clustering"),
                DefaultDatabase = dbName,
                ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget,
                ProcedureWindowEnum = ProcedureWindowEnum.NoProgress
            };
            ActionsGroup actionGroup = new ActionsGroup();

            // UseClusteringSelect is always true.
            BeamClusteringFromInterfaceAction beamClusteringAction = new BeamClusteringFromInterfaceAction
            {
                BeamClustering = beamClustering,
                DatabaseName = dbName,
                UseClusteringSelect = true
            };
            ShowMessageAction showMessage = new ShowMessageAction
            {
                DatabaseName = dbName,
                MessageBoxImage = BoardMessageBoxImageEnum.Information,
                YesNoResponse = false,
                Message = "Beam Clustering completed.",
                ShowAsNotification = false
            };

            // The same end-of-step message as the Beam predictive procedure, addressed by
            // senderId.
            SendMessageAction installEndMessage = new SendMessageAction
            {
                Message = new ViewModelUtils.ProcedureStepAddressedMessage()
                {
                    SenderID = senderId
                }
            };
            
            // Order is clustering, then the addressed message, then the message box, so the sender
            // is notified before the user sees the completion box.
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(beamClusteringAction);
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(installEndMessage);
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(showMessage);
            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);
            ClientProcedureRunner.RunProcedure(procedure, null, null, false);
        }

        /// <summary>
        /// Esegue la procedura di backup di database corrente
        /// </summary>
        /// <param name="database">Database corrente</param>
        public static void ExecuteBackupDatabaseProcedure(String database)
        {
            // Backup of a single database, with no special window setting.
            Procedure procedure = new Procedure
            {
                Name = Guid.NewGuid().ToString(),
                Description = Localize.Me("Backup"),
                DefaultDatabase = database,
                ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget
            };

            // The backup action targets the database exactly as named.
            BackupDatabaseAction backupDatabaseAction = new BackupDatabaseAction
            {
                DatabaseName = database
            };

            // The success message is shown as a notification (ShowAsNotification true).
            ShowMessageAction showMessage = new ShowMessageAction
            {
                DatabaseName = database,
                MessageBoxImage = BoardMessageBoxImageEnum.Information,
                YesNoResponse = false,
                Message = "Backup successful.",
                ShowAsNotification = true
            };

            ActionsGroup actionGroup = new ActionsGroup();
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(backupDatabaseAction);
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(showMessage);
            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);

            // The message runs after the backup in group order.
            ClientProcedureRunner.RunProcedure(procedure, null, null, false);
        }

        /// <summary>
        /// Esegue la procedura di restore di database corrente.
        /// </summary>
        /// <param name="database">Database corrente</param>
        public static void ExecuteRestoreDatabaseProcedure(String database)
        {
            // Restore of a single database. The name may carry an upload timestamp prefix.
            Procedure procedure = new Procedure
            {
                Name = Guid.NewGuid().ToString(),
                Description = Localize.Me("Restore"),
                DefaultDatabase = database,
                ProcedureBehaviour = ProcedureBehaviours.ExecuteAndForget
            };

            // The restore action receives the full name, timestamp prefix included, while the
            // later actions use the stripped name.
            RestoreDatabaseAction restoreDatabaseAction = new RestoreDatabaseAction
            {
                DatabaseName = database
            };

            // When the name contains "@@", the first 25 characters (the TimeStampFormat length)
            // are removed. For example, a name made of a 25-character stamp ending in "@@"
            // followed by "Sales" becomes "Sales". The check looks for "@@" anywhere, but the
            // removal always takes the leading characters, so a prefixed stamp is expected.
            String restoreDatabase = String.Empty;
                //il timestamp nel database arriva dall'upload.            
                if (database.Contains("@@"))
                    restoreDatabase = database.Remove(0, TimeStampFormat.Length);
                else
                    restoreDatabase = database;
            
            // The admin database is selected under the stripped name, so the stamp does not appear
            // in what is shown afterwards.
            SelectAdminDatabaseAction selectAdminDatabaseAction = new SelectAdminDatabaseAction
            {
                DatabaseName = restoreDatabase
            };

            // The success message also uses the stripped name.
            ShowMessageAction showMessage = new ShowMessageAction
            {
                DatabaseName = restoreDatabase,
                MessageBoxImage = BoardMessageBoxImageEnum.Information,
                YesNoResponse = false,
                Message = "Restore successful.",
                ShowAsNotification = true
            };

            // Order is restore, then select the restored database, then show the notification.
            ActionsGroup actionGroup = new ActionsGroup();
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(restoreDatabaseAction);
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(selectAdminDatabaseAction);
            actionGroup.AdvancedObservableDataModel.ObservableDataModel.Add(showMessage);               
            procedure.AdvancedObservableDataModel.ObservableDataModel.Add(actionGroup);

            // The procedure is run with null filters and no container, like the backup.
            ClientProcedureRunner.RunProcedure(procedure, null, null, false);
        }
    }
}
