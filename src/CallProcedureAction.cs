using System;
using System.Xml.Serialization;
using System.Threading;
using System.Windows.Markup;
using System.ComponentModel;

using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;

using BoardServerInterface;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardCapsuleManager;

namespace Procedures.Action
{
    /// <summary>
    /// Action that loads and execute another procedure
    /// </summary>
    [Serializable]
    public class CallProcedureAction : AbstractAction
    {
        /// <summary>
        /// By default the called procedure starts with a clone of the caller's filters, and the
        /// caller takes the callee's filters back when it resumes.
        /// </summary>
        private bool m_CopyCurrentFilters = true;
        private bool m_CopyBackCurrentFilters = true;
        private bool m_ExitCurrentProcedure = false;
        private bool m_RunOnCurrentDB = false;
        private CoreProcedure m_ProcedureToExecute;

        /// <summary>
        /// Gets the Name for the action
        /// </summary>
        public override string Name
        {
            get { return Localize.Me("Call procedure"); }
        }

        /// <summary>
        /// The context is saved after the execution of this action
        /// </summary>
        public override bool SaveContextAfterExecution
        {
            get { return true; }
        }

        #region serialized xml properties
        /// <summary>
        /// Gets the description of the procedure to execute
        /// </summary>
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Detail
        {
            get
            {
                if (ProcedureToExecute != null)
                    return ProcedureToExecute.Description;
                else
                    return string.Empty;
            }
            set { this.NotifyPropertyChanged("Detail"); }
        }

        /// <summary>
        /// ProcedureToExecute property. The procedure called by this action.
        /// </summary>
        public CoreProcedure ProcedureToExecute
        {
            get
            {
                return this.m_ProcedureToExecute;
            }
            set
            {
                this.m_ProcedureToExecute = value;
                this.NotifyPropertyChanged("ProcedureToExecute");
            }
        }

        /// <summary>
        /// ExitCurrentProcedure property. Decides wether this procedure should stop after calling the 
        /// other procedure.
        /// Default: false
        /// </summary>
        public bool ExitCurrentProcedure
        {
            get
            {
                return this.m_ExitCurrentProcedure;
            }
            set
            {
                this.m_ExitCurrentProcedure = value;
                this.NotifyPropertyChanged("ExitCurrentProcedure");
            }
        }

        /// <summary>
        /// CopyCurrentFilters property. Decides wether the new procedure should start with empty filters or
        /// the filters of the calling procedure ans screen.
        /// Default: true
        /// </summary>
        public bool CopyCurrentFilters
        {
            get { return m_CopyCurrentFilters; }
            set { m_CopyCurrentFilters = value; this.NotifyPropertyChanged("CopyCurrentFilters"); }
        }

        /// <summary>
        /// RunOnCurrentDB property. Decides wether the child procedure is executed on the calling procedure DB or not (inner DB).
        /// Default: false
        /// </summary>
        public bool RunOnCurrentDB
        {
            get { return m_RunOnCurrentDB; }
            set { m_RunOnCurrentDB = value; this.NotifyPropertyChanged("RunOnCurrentDB"); }
        }

        /// <summary>
        /// CopyBackCurrentFilters property. Decides wether the caller procedure should copy back the filters from the
        /// executed procedure or not.
        /// Default: true
        /// </summary>
        public bool CopyBackCurrentFilters
        {
            get { return m_CopyBackCurrentFilters; }
            set { m_CopyBackCurrentFilters = value; this.NotifyPropertyChanged("CopyBackCurrentFilters"); }
        }
        #endregion

        /// <summary>
        /// Retrieves the "execution side" (Server, Client, Both) which allows the execution of this action
        /// </summary>
        /// <returns>The "execution side" (Server, Client, Both) which allows the execution of this action</returns>
        public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
        {
            // Sealed to ServerOnly, because Execute starts a ServerProcedureRunner and clears the
            // server call stack.
            return ProcedureExecutionSide.ServerOnly;
        }

        /// <summary>
        /// Returns the file name of the CoreProcedure's PreviousFileLocation.
        /// </summary>
        private string GetProcedureFileNameLight(CoreProcedure cp)
        {
            return BoardClientUtils.GetProcedureFileNameLight(cp);
        }

        /// <summary>
        /// Execute the call 
        /// </summary>
        /// <param name="context"></param>
        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            if (ProcedureToExecute==null)
                throw new BoardServerException(Localize.Me("Please specify a procedure to load."));
            Procedure procedureToExecute = null;
            try
            {
                // Database procedures are loaded either from the calling procedure's database
                // (RunOnCurrentDB) or from the database stored in the procedure reference.
                if (ProcedureToExecute.ProcedureType == ProcedureType.Database)
                {
                    // Load it from the inner or calling db
                    String dbName = string.Empty;
                    String xml = string.Empty;
                    if (RunOnCurrentDB)
                    {
                        dbName = context.Procedure.DefaultDatabase;
                        try
                        {
                            xml = BoardServerInterface.BoardServerInterface.LoadDatabaseProcedure(dbName,
                            "Procedures/" + this.GetProcedureFileNameLight(ProcedureToExecute) + ".bpr");
                        }
                        catch
                        {
                            // Try to search for the procedure by name.
                            // This algorithm is weak, it will fail if there are several procedures with that name.
                            var allProcedures = BoardServerInterface.BoardServerInterface.GetDatabaseProcedures(dbName);
                            // Each entry is split on "#!!#", and the second part is compared with
                            // the description. The first entry that matches is loaded.
                            foreach (String s in allProcedures)
                            {
                                if (ProcedureToExecute.Description == s.Split(new string[] { "#!!#" }, StringSplitOptions.None)[1])
                                {
                                    xml = BoardServerInterface.BoardServerInterface.LoadDatabaseProcedure(dbName,
                                    "Procedures/" + s + ".bpr");
                                    break;
                                }
                            }
                        }
                        // If no entry matched, xml stays empty and deserialization fails. The
                        // outer catch then turns that into the "open and save again" error.
                        var proc = SerializationHelper.DeserializeProcedureFromString(xml);
                        // The loaded procedure and every action in it are switched to the caller's
                        // database, so all steps run there.
                        proc.DefaultDatabase = dbName;
                        
                        // Changes the DatabaseName for each action
                        foreach (var group in proc.AdvancedObservableDataModel.ObservableDataModel)
                        {
                            foreach (var p in group.AdvancedObservableDataModel.ObservableDataModel)
                            {
                                p.DatabaseName = dbName;
                            }
                        }
                        
                        procedureToExecute = proc;
                    }
                    else
                    {
                        dbName = ProcedureToExecute.DefaultDatabase;
                        xml = BoardServerInterface.BoardServerInterface.LoadDatabaseProcedure(dbName,
                            "Procedures/" + this.GetProcedureFileNameLight(ProcedureToExecute) + ".bpr");
                        var proc = SerializationHelper.DeserializeProcedureFromString(xml);
                        CapsuleManager.CheckDatabaseProcedure(null, ProcedureToExecute, proc);
                        procedureToExecute = proc;
                    }
                }
                else if (ProcedureToExecute.ProcedureType == ProcedureType.Capsule)
                {
                    // You can only call procedures from capsules shipped with the server
                    if (context.CapsuleLocation == LocationEnum.Server &&
                        !string.IsNullOrWhiteSpace(context.CapsulePath))
                    {
                        string xml = BoardServerInterface.BoardServerInterface.LoadCapsuleProcedure(
                            context.CapsulePath, "Procedures/" +
                            this.GetProcedureFileNameLight(ProcedureToExecute) + ".bpr");
                        var proc = SerializationHelper.DeserializeProcedureFromString(xml);
                        procedureToExecute = proc;
                    }
                    else
                        throw new BoardServerException(string.Format(Localize.Me("Cannot load procedure '{0}'.\r\nOnly database procedures or procedures in shared capsules are supported."), ProcedureToExecute.Description));
                }
                else
                    throw new BoardServerException(string.Format(Localize.Me("Cannot load procedure '{0}'.\r\nOnly database procedures or procedures in shared capsules are supported."), ProcedureToExecute.Description));
            }
            catch (BoardServerException)
            {
                // The "unsupported type" errors thrown above keep their own message.
                throw;
            }
            catch
            {
                // Every other load error is replaced here by this single message.
                throw new BoardServerException(string.Format(Localize.Me("Cannot load procedure '{0}'.\r\nTry to open the procedure with the editor and save it again."), ProcedureToExecute.Description));
            }
            // Recursion is detected only for a direct self-call with the same database and the
            // same name. Indirect cycles are not checked.
            if (procedureToExecute.DefaultDatabase == context.Procedure.DefaultDatabase &&
                    procedureToExecute.Name == context.Procedure.Name)
                throw new BoardServerException(Localize.Me("The procedure cannot call itslef."));

            // Copy behaviour from parent procedure
            procedureToExecute.ProcedureBehaviour = context.Procedure.ProcedureBehaviour;
            procedureToExecute.ProcedureWindowEnum = context.Procedure.ProcedureWindowEnum;

            ServerProcedureRunner procedureRunner = new ServerProcedureRunner(procedureToExecute);
            // With CopyCurrentFilters false, the callee starts from an empty selection.
            procedureRunner.Context.Filters = CopyCurrentFilters == true ? Cloner.Clone(context.Filters) : new ClientFilters();
            procedureRunner.Context.ATOContainer = context.ATOContainer;
            procedureRunner.Context.SessionID = context.SessionID;

            procedureRunner.Context.User = context.User;
            procedureRunner.Context.CanExecuteSecurityCriticalProcedures = context.CanExecuteSecurityCriticalProcedures;
            procedureRunner.Context.CapsulePath = context.CapsulePath;
            procedureRunner.Context.CapsuleLocation = context.CapsuleLocation;
            procedureRunner.Context.LastCapsuleUsed = context.LastCapsuleUsed;
            procedureRunner.Context.LastScreenUsed = context.LastScreenUsed;

            // The caller is resumed through a RestartProcedureAction placed at the bottom of the
            // callee's stack, so it runs after the callee's own actions.
            if (!ExitCurrentProcedure)
            {
                // Restart the current procedure when the called procedure finishes.
                // This is necessary in server-side procedures, to run the procedure on the client
                // side if it is necessary.
                bool nextActionPushed = false;
                // The next action is pushed only for the duration of XamlWriter.Save, so the
                // serialized parent context resumes after this call. It is then popped so the live
                // stack is left unchanged.
                IAction nextAction = context.Procedure.NextAction(this);
                if (nextAction != null)
                {
                    context.CallStack.Push(nextAction);
                    nextActionPushed = true;
                }

                RestartProcedureAction returnAction = new RestartProcedureAction()
                {
                    CopyCurrentFilters = CopyBackCurrentFilters,
                    ParentProcedureContext = XamlWriter.Save(context)
                };

                if (nextActionPushed)
                {
                    context.CallStack.Pop();
                }

                // The return action goes on before the first action, so it sits below it and runs
                // last.
                procedureRunner.Context.CallStack.Push(returnAction);
            }

            // The callee starts at the first group of its data model. An empty model would throw
            // here.
            procedureRunner.Context.CallStack.Push(procedureRunner.Context.Procedure.AdvancedObservableDataModel.ObservableDataModel[0]);

            var backgroundWorker = new BoardBackgroundWorker<AbstractProcedureRunner, String>();
            backgroundWorker.DoWork += (sender, e) => e.Argument.Run();
            backgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                // Executed when the procedure retruns.
            };
            backgroundWorker.RunWorkerFailed += (sender, e) =>
            {
                // Executed when procedure error occurs
            };


            backgroundWorker.RunWorkerAsync(procedureRunner);
            // Blocks until the child runner has initialized, polling every 250 ms with no timeout.
            while (!procedureRunner.IsInitialized)
            {
                Thread.Sleep(250);
            }
            // The running server count is not decremented on exit, because the child runner now
            // owns the execution.
            context.DoNotDecrementServerRunningOnExit = true;
            // The caller's stack is fully cleared, and NextAction is set to null, so the caller
            // stops here. It continues only if the RestartProcedureAction runs.
            context.CallStack.FullClear();
            ProcedureActionResponse ret = new ProcedureActionResponse();
            ret.NextAction = null;

            return ret;
        }
    }

    /// <summary>
    /// Single step that call the procedure whose call has previously been suspended
    /// </summary>
    [Serializable]
    public class RestartProcedureAction : AbstractAction
    {

        private bool m_CopyCurrentFilters = true;

        /// <summary>
        /// Gets the Name for the action
        /// </summary>
        public override string Name
        {
            get { return Localize.Me("Restart procedure"); }
        }

        /// <summary>
        /// The context is saved after the execution of this action
        /// </summary>
        public override bool SaveContextAfterExecution
        {
            get { return true; }
        }

        /// <summary>
        /// Serialized ProcedureContext of the calling procedure.
        /// This is used when running on the client side
        /// </summary>
        [BoardBaseClasses.SkipChangeTracking]
        public string ParentProcedureContext { get; set; }

        /// <summary>
        /// This is a write-only, obsolete-as-error setter. It only converts an assigned context
        /// into ParentProcedureContext.
        /// </summary>
        [XmlIgnore]
        [Obsolete("",true)]
        [BoardBaseClasses.SkipChangeTracking]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProcedureContext CallingProcedureContext
        {
            set
            {
                if (value != null)
                    ParentProcedureContext = XamlWriter.Save(value);
            }
        }

        /// <summary>
        /// CopyCurrentFilters property. Decides wether the restarted procedure uses the filters of the
        /// called procedure or its own ones.
        /// Default: true
        /// </summary>
        public bool CopyCurrentFilters
        {
            get { return m_CopyCurrentFilters; }
            set { m_CopyCurrentFilters = value; this.NotifyPropertyChanged("CopyCurrentFilters"); }
        }

        /// <summary>
        /// Retrieves the "execution side" (Server, Client, Both) which allows the execution of this action.
        /// This action has to run on the server side
        /// </summary>
        /// <returns>The "execution side" (Server, Client, Both) which allows the execution of this action</returns>
        public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
        {
            return ProcedureExecutionSide.ServerOnly;
        }

        /// <summary>
        /// Execute the previously suspended call 
        /// </summary>
        /// <param name="context"></param>
        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            if (ParentProcedureContext == null)
                throw new BoardServerException(Localize.Me("Cannot load parent procedure."));
            // The parent context is rebuilt from XAML. Pages are restored from SerializedPages
            // because the XAML does not carry them directly.
            ProcedureContext pcontext = (ProcedureContext)XamlReader.Parse(ParentProcedureContext);
            if (pcontext != null)
            {
                pcontext.Filters.Pages = SerializableClientFilters.FromSelectHashtable(pcontext.SerializedPages);
            }
            // ResetGuid runs even when parsing returns null. In that case pcontext is dereferenced
            // here anyway.
            pcontext.ResetGuid();

            // With CopyCurrentFilters true, the parent resumes with the finished callee's
            // selection. Otherwise it uses its own saved selection.
            ClientFilters filtersToUse = CopyCurrentFilters == true ? Cloner.Clone(context.Filters) : pcontext.Filters;

            ServerProcedureRunner procedureRunner = new ServerProcedureRunner(pcontext.Procedure);
            procedureRunner.Context = pcontext;
            procedureRunner.Context.ATOContainer = context.ATOContainer;
            procedureRunner.Context.Filters = filtersToUse;
            procedureRunner.Context.User = context.User;
            procedureRunner.Context.CanExecuteSecurityCriticalProcedures = context.CanExecuteSecurityCriticalProcedures;
            procedureRunner.Context.CapsulePath = context.CapsulePath;
            procedureRunner.Context.CapsuleLocation = context.CapsuleLocation;

            // If there are no more actions in the parent procedure, the procedure
            // would not be restored.
            // To prevent this, we add a placeholder action to be executed.
            if (procedureRunner.Context.CallStack.Count == 0)
                procedureRunner.Context.CallStack.Push(new PlaceholderAction() { DatabaseName = procedureRunner.Context.Procedure.DefaultDatabase });

            var backgroundWorker = new BoardBackgroundWorker<AbstractProcedureRunner, String>();
            backgroundWorker.DoWork += (sender, e) => e.Argument.Run();
            backgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                // Executed when the procedure retruns.
            };
            backgroundWorker.RunWorkerFailed += (sender, e) =>
            {
                // Executed when procedure error occurs
            };


            backgroundWorker.RunWorkerAsync(procedureRunner);
            while (!procedureRunner.IsInitialized)
            {
                Thread.Sleep(250);
            }
            context.DoNotDecrementServerRunningOnExit = true;
            ProcedureActionResponse ret = new ProcedureActionResponse();
            // Unlike CallProcedureAction, this action does not clear the stack, so the callee's
            // remaining actions, if any, still run.
            ret.NextAction = context.Procedure.NextAction(this);

            return ret;
        }

        /// <summary>
        /// This action is not ignored when the callstack is cleared
        /// </summary>
        public override bool UnclearableAction
        {
            get
            {
                // This action survives FullClear, so a callee that calls another procedure still
                // returns to its own caller.
                return true;
            }
        }
    }
}
