/*
 * Groups procedure steps into families: interactive steps that must run on the UI thread while the
 * procedure thread blocks until they finish, print and export steps that also wait for a
 * completion flag, and server-side extract, reload and clear steps.
 * AbstractInteractiveAction.Execute marshals work to the UI dispatcher and waits on an
 * AutoResetEvent that InteractiveStepWrapper or the layout-rendered handler sets. It then checks
 * StepFailedMessage and calls PostInteractiveStep. ActionWebWrapper turns an action into XAML text
 * and back, resolving types through a restricted schema context. ClientCommandAction and
 * CommandActionUtils fill screen and selection values into a shell command and run it.
 */
using System;
using Procedures.Interfaces;
using System.Xml.Serialization;
using BoardSharedStructures;
using System.ComponentModel;
using BoardBaseClasses;
using System.Collections.Generic;
using BoardClientLibrary;
using System.Text;
using System.Windows;
using System.Linq;
using System.Threading;
using BoardUtilities.Globalization;
using BoardUtilities;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Runtime.Serialization;
using System.Web;
using System.Xaml;
using BoardServerInterface;

namespace Procedures.Action
{
	#region UI ACTIONS

	/// <summary>
	/// Subclasses implement InteractiveStep, which runs on the UI thread, and PostInteractiveStep,
	/// which runs back on the calling thread and builds the response. Execute is sealed, so that
	/// order holds for every interactive step.
	/// </summary>
	[Serializable]
	public abstract class AbstractInteractiveAction : AbstractAction
	{
		/// <summary>
		/// Any non-empty value makes Execute throw a BoardServerException instead of calling
		/// PostInteractiveStep, both before and during the completion polling.
		/// </summary>
		string m_StepFailedMessage;

		/// <summary>
		/// Auto-reset, so each Set releases one WaitOne. Execute can wait on it twice, first for
		/// layout and then for the step, and each wait needs its own Set.
		/// </summary>
		protected AutoResetEvent myLock = new AutoResetEvent(false);

		AutoResetEvent m_ContextLock = new AutoResetEvent(false);

		/// <summary>
		/// Concrete delegate types for Dispatcher.Invoke, one without arguments and one carrying
		/// the context.
		/// </summary>
		protected delegate void InvokeCallbackDelegate();

		protected delegate void InvokeInteractiveStepDelegate(ProcedureContext context);

		protected abstract void InteractiveStep(ProcedureContext context);

		protected abstract ProcedureActionResponse PostInteractiveStep(ProcedureContext context);

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string StepFailedMessage
		{
			get { return m_StepFailedMessage; }
			set
			{
				m_StepFailedMessage = value;
				NotifyPropertyChanged("StepFailedMessage");
			}
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AutoResetEvent ContextLock
		{
			get { return m_ContextLock; }
			set
			{
				m_ContextLock = value;
				NotifyPropertyChanged("ContextLock");
			}
		}

		/// <summary>
		/// Sealed so every interactive step runs on the client, where the UI dispatcher exists.
		/// </summary>
		public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.Client;
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool SaveContextAfterExecution
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Runs on the UI thread. After the step, it records the current capsule path and screen
		/// Guid into the context (null and Guid.Empty when none is open), then sets myLock to
		/// release the waiting Execute.
		/// </summary>
		protected void InteractiveStepWrapper(ProcedureContext context)
		{
			InteractiveStep(context);
			if (context != null)
			{
				context.LastCapsuleUsed = (BoardContext.Current.CurrentCapsule != null) ? BoardContext.Current.CurrentCapsule.Path : null;
				context.LastScreenUsed = (BoardContext.Current.CurrentScreen != null) ? BoardContext.Current.CurrentScreen.Guid : Guid.Empty;
			}
			myLock.Set();
		}

        protected AbstractInteractiveAction() : base() { }

		/// <summary>
		/// Runs on the UI thread. With a page designer present, it subscribes to DesignerRendered
		/// and asks the designer to report when its children render, so the handler sets myLock
		/// later. With no designer it sets myLock at once, so Execute does not block.
		/// </summary>
		protected void WaitForPendingLayouts()
		{
			if (BoardContext.Current.CurrentScreen != null && BoardContext.Current.CurrentScreen.PageDesigner != null)
			{
				BoardContext.Current.CurrentScreen.PageDesigner.DesignerRendered += PageDesigner_DesignerRendered;
				BoardContext.Current.CurrentScreen.PageDesigner.InitializeChildrenForDesignerRenderedNotification();
			}
			else
			{
				myLock.Set();
			}
		}

		/// <summary>
		/// Each WaitOne blocks the procedure thread until the matching Set from the UI side. When
		/// no Application is running, both UI steps are skipped and only the failure check, the
		/// polling for synchronized steps and PostInteractiveStep remain.
		/// </summary>
		public sealed override ProcedureActionResponse Execute(ProcedureContext context)
		{
			if (Application.Current != null)
			{
				//Wait for screen layout to be finished
				if (BoardContext.Current.CurrentScreen != null)
				{
					// The layout wait is queued at Normal priority and the step at Background
					// priority, which is lower, so work already pending at higher priority is
					// processed before the step runs.
					BoardContext.Current.UIDispatcher.Invoke(DispatcherPriority.Normal, new InvokeCallbackDelegate(WaitForPendingLayouts));
					myLock.WaitOne();
				}

				BoardContext.Current.UIDispatcher.Invoke(DispatcherPriority.Background, new InvokeInteractiveStepDelegate(InteractiveStepWrapper), context);
				myLock.WaitOne();

			} //else not yet in app

			if (!string.IsNullOrEmpty(StepFailedMessage))
			{
				throw new BoardServerException(StepFailedMessage);
			}

			// For ISyncronizedAction steps the UI work may finish after InteractiveStep returns.
			// Execute therefore polls OperationCompleted once a second and throws as soon as
			// StepFailedMessage becomes non-empty; with neither, it keeps waiting with no time
			// limit.
			if (this is ISyncronizedAction && Application.Current != null)
			{
				while (!((ISyncronizedAction)this).OperationCompleted)
				{
					if (!string.IsNullOrEmpty(StepFailedMessage)) throw new BoardServerException(StepFailedMessage);
					Thread.Sleep(1000);
				}
			}
			return PostInteractiveStep(context);
		}

		/// <summary>
		/// Unsubscribes before setting, so a later render cannot set myLock again and let a future
		/// WaitOne pass early.
		/// </summary>
		void PageDesigner_DesignerRendered(object sender, EventArgs e)
		{
			if (BoardContext.Current.CurrentScreen != null)
			{
				BoardContext.Current.CurrentScreen.PageDesigner.DesignerRendered -= PageDesigner_DesignerRendered;
			}
			myLock.Set();
		}
	}

	/// <summary>
	/// OperationCompleted is the flag that Execute polls for these steps; a subclass sets it to
	/// true when its output is done.
	/// </summary>
	[Serializable]
	public abstract class AbstractPrintAction : AbstractInteractiveAction, ISyncronizedAction
	{
        protected AbstractPrintAction(): base() { }

		bool m_OperationCompleted = false;
		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool OperationCompleted
		{
			get { return m_OperationCompleted; }
			set
			{
				m_OperationCompleted = value;
				NotifyPropertyChanged("OperationCompleted");
			}
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public abstract PrintType PrintType { get; }

		/// <summary>
		/// Null means the default printer. The setter also notifies SelectedPrinter, which is
		/// derived from this value.
		/// </summary>
		BoardPrintJobSettings m_PrintJobSettings;
		public BoardPrintJobSettings PrintJobSettings
		{
			get { return m_PrintJobSettings; }
			set
			{
				m_PrintJobSettings = value;
				NotifyPropertyChanged("PrintJobSettings");
				NotifyPropertyChanged("SelectedPrinter");
			}
		}

		/// <summary>
		/// Shows the printer text; the setter stores nothing and only raises a notification.
		/// </summary>
		[XmlIgnore]
		public override string Detail
		{
			get { return SelectedPrinter; }
			set { NotifyPropertyChanged("Detail"); }
		}

		public string SelectedPrinter
		{
			get
			{
				if (PrintJobSettings != null)
				{
					// For example, printer P1 on print server S gives "Selected Printer: P1 on S".
					return "Selected Printer: " + PrintJobSettings.PrinterSettings.PrinterName + " on " + PrintJobSettings.PrinterSettings.PrintServerName;
				}
				else
				{
					return "Selected Printer: none, using default";
				}
			}
			// The assigned value is discarded; only a notification is raised.
			set
			{
				NotifyPropertyChanged("SelectedPrinter");
			}
		}
	}

	/// <summary>
	/// Export steps reuse the print base and its completion polling but show FilePath as Detail.
	/// </summary>
	[Serializable]
	public abstract class AbstractExportAction : AbstractPrintAction
	{
        protected AbstractExportAction() : base() { }

		string m_filePath;

		public string FilePath
		{
			get { return m_filePath; }
			set
			{
				m_filePath = value;
				NotifyPropertyChanged("FilePath");
			}
		}

		[XmlIgnore]
		public override string Detail
		{
			get
			{
				return FilePath;
			}
			// The base here is the print action's Detail, whose setter only notifies, so the value
			// is discarded and Detail keeps returning FilePath.
			set
			{
				base.Detail = value;
			}
		}
	}

	/// <summary>
	/// Server-side step with an output file. The execution side is sealed to Server, and the
	/// context is saved after the step runs.
	/// </summary>
	[Serializable]
	public abstract class AbstractExtractAction : AbstractAction
	{

        protected AbstractExtractAction() : base() { }

		private string _outputFile;
		public string OutputFile
		{
			get { return _outputFile; }
			set
			{
				_outputFile = value;
				NotifyPropertyChanged("OutputFile");
			}
		}
		
		public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.Server;
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool SaveContextAfterExecution
		{
			get
			{
				return true;
			}
		}
	}
	
	/// <summary>
	/// Server-side counterpart that reads from InputPath. The execution side is likewise sealed to
	/// Server, with the context saved afterward.
	/// </summary>
	[Serializable]
	public abstract class AbstractReloadAction : AbstractAction
	{
        protected AbstractReloadAction() : base() { }

		string m_inputPath;
		public string InputPath
		{
			get { return m_inputPath; }
			set
			{
				m_inputPath = value;
				NotifyPropertyChanged("InputPath");
			}
		}

		public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.Server;
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool SaveContextAfterExecution
		{
			get
			{
				return true;
			}
		}
	}


	#region WEB WRAPPER for UI Actions

	/// <summary>
	/// A wrapper class that allows serialization for all actions WCF bound object.
	/// </summary>
	[KnownType(typeof(GoToScreenActionWebWrapper))]
	[KnownType(typeof(ShowMessageActionWebWrapper))]
	[KnownType(typeof(RefreshScreenActionWebWrapper))]
	[KnownType(typeof(SaveATOActionWebWrapper))]
	[KnownType(typeof(UndoATOActionWebWrapper))]
	[KnownType(typeof(GoToCapsuleActionWebWrapper))]
	[KnownType(typeof(ApplySelectionToScreenActionWebWrapper))]
	[DataContract(Namespace = "http://jalmenia.com/Schemas/")]
	[XmlInclude(typeof(GoToScreenActionWebWrapper))]
	[XmlInclude(typeof(ShowMessageActionWebWrapper))]
	[XmlInclude(typeof(RefreshScreenActionWebWrapper))]
	[XmlInclude(typeof(SaveATOActionWebWrapper))]
	[XmlInclude(typeof(UndoATOActionWebWrapper))]
	[XmlInclude(typeof(GoToCapsuleActionWebWrapper))]
	[XmlInclude(typeof(ApplySelectionToScreenActionWebWrapper))]
	public class ActionWebWrapper : IActionWebWrapper
	{
        /// <summary>
        /// Tells the FullAction getter to HTML-decode the stored text first. Both SetHtmlEncode and
        /// SetHtmlDecode turn it on; SetHtmlDecode only sets the flag and leaves the text as is.
        /// </summary>
        private bool _htmlEncode = false;
		/// <summary>
		/// Encodes the current text once, for example "&lt;A/&gt;" becomes "&amp;lt;A/&amp;gt;",
		/// and the getter decodes one level on read. A second call would encode again, and a single
		/// decode would no longer restore the markup.
		/// </summary>
		public void SetHtmlEncode()
		{
			_htmlEncode = true;
			FullActionSerialized = HttpUtility.HtmlEncode(FullActionSerialized);
		}
		public void SetHtmlDecode()
		{
			_htmlEncode = true;
		}
		/// <summary>
		/// Curently public for debug purpose
		/// </summary>
		[DataMember]
		public string FullActionSerialized { get; set; }

		/// <summary>
		/// Curently public for debug purpose
		/// </summary>
		[XmlIgnore]
		public IWebCompatibleAction FullAction {
			// Parses the stored XAML on every read, so each read returns a new object; changes to
			// it are kept only if it is assigned back to FullAction.
			get
			{
                string ret = (_htmlEncode) ? HttpUtility.HtmlDecode(FullActionSerialized) : FullActionSerialized;
				// Types named in the markup are resolved through ActionTypes rather than a default
				// schema context.
				return (IWebCompatibleAction)System.Windows.Markup.XamlReader.Load(new XamlXmlReader(new System.IO.StringReader(ret), ActionTypes));
			}
			set
			{
				// Stores XAML text. The wrapper carries the action only as this string, in both
				// data-contract and XML form, since FullAction itself is XmlIgnore.
				FullActionSerialized = System.Windows.Markup.XamlWriter.Save(value);
			}
		}

        public ActionWebWrapper() : base() { }

		/// <summary>
		/// One instance is shared by every wrapper and is created when the type initializes.
		/// </summary>
		static readonly XamlSchemaContext ActionTypes = new ActionTypesSchemaContext();

		/// <summary>
		/// Resolves only the types a serialized action is made of (this library's own, the XAML
		/// language's, plain values and collections) and no factory method or constructor
		/// arguments, so received markup can create no other object and call no other code.
		/// </summary>
		class ActionTypesSchemaContext : XamlSchemaContext
		{
			protected override XamlType GetXamlType(string xamlNamespace, string name, params XamlType[] typeArguments)
			{
				// Resolves the name as usual, then keeps the result only if it passes the check.
				// For example, string and any value type from the core library pass, and any type
				// from this library passes, while a core-library class outside the two collection
				// namespaces is refused. Names that resolve to no underlying type are returned
				// unchanged.
				XamlType type = base.GetXamlType(xamlNamespace, name, typeArguments);
				Type t = type?.UnderlyingType;
				bool known = t == null || XamlLanguage.XamlNamespaces.Contains(xamlNamespace) || t.Assembly == typeof(ActionWebWrapper).Assembly
					|| (t.Assembly == typeof(object).Assembly && (t.IsValueType || t == typeof(string) || t.Namespace == "System.Collections" || t.Namespace == "System.Collections.Generic"));
				return known ? type : null;
			}

			public override XamlDirective GetXamlDirective(string xamlNamespace, string name)
			{
				// Matches on the name alone, in any namespace, and returns null for those two so
				// they are not recognized as directives.
				return name == "FactoryMethod" || name == "Arguments" ? null : base.GetXamlDirective(xamlNamespace, name);
			}
		}

		/// <summary>
		/// Constructor that deep clone the action
		/// </summary>
		/// <param name="originalAction"></param>
		public ActionWebWrapper(IWebCompatibleAction originalAction)
		{
			// Goes through the FullAction setter, so the wrapper holds XAML text rather than a
			// reference to originalAction.
			FullAction = originalAction;
		}

	}

	#endregion

	#endregion

	#region SERVER ACTIONS

	/// <summary>
	/// Clears every cube in Cubes for DatabaseName in one server call, which receives the context
	/// filters together with UseFiltersOnClear.
	/// </summary>
	[Serializable]
	public sealed class ClearCubesAction : AbstractAction
	{
		List<string> _cubes;
		bool _useFiltersOnClear;

		public List<string> Cubes
		{
			get { return _cubes; }
			set
			{
				_cubes = value;
				NotifyPropertyChanged("Cubes");
			}
		}

		public bool UseFiltersOnClear
		{
			get { return _useFiltersOnClear; }
			set
			{
				_useFiltersOnClear = value;
				NotifyPropertyChanged("UseFiltersOnClear");
			}
		}

		public override string Name
		{
			get { return Localize.Me("Clear cubes"); }
		}

        public ClearCubesAction() : base() { }

		public ClearCubesAction(string dbName, List<string> cubes)
			: base()
		{
			DatabaseName = dbName;
			Cubes = cubes;
		}

		public override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.UnSpecified;
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			return new ProcedureActionResponse
			{
				ServerResponse = BoardServerInterface.BoardServerProcedureInterface.ClearCubes(context, context.Filters, DatabaseName, context.Procedure.Description, context.User, Cubes, UseFiltersOnClear),
				NextAction = context.Procedure.NextAction(this)
			};
		}
	}

	/// <summary>
	/// Clears one cube. Its Detail and RefreshActionDetail rely on the CubeParameter held in _cube.
	/// </summary>
	[Serializable]
	public sealed class ClearCubeAction : AbstractAction, ICubeAction
	{

		CubeParameter _cube;
		bool _useFiltersOnClear;

		public CubeParameter Cube
		{
			get { return _cube; }
			set
			{
				_cube = value;
				NotifyPropertyChanged("Cube");
				// Detail is derived from Cube and UseFiltersOnClear, so changing either one also
				// raises a Detail notification.
				NotifyPropertyChanged("Detail");
			}
		}

		public bool UseFiltersOnClear
		{
			get { return _useFiltersOnClear; }
			set
			{
				_useFiltersOnClear = value;
				NotifyPropertyChanged("UseFiltersOnClear");
				NotifyPropertyChanged("Detail");
			}
		}

		public override string Name
		{
			get { return Localize.Me("Clear cube"); }
		}

		/// <summary>
		/// Built on each read. For example, if the cube's text is "Sales" and filters are on, this
		/// gives "Sales (Use current selection)"; with no cube it gives an empty string.
		/// </summary>
		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Detail
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if (_cube != null)
				{
					sb.Append(_cube.ToString());
					if (UseFiltersOnClear)
					{
						sb.Append(" (");
						sb.Append(Localize.Me("Use current selection"));
						sb.Append(")");
					}
				}
				return sb.ToString();
			}
			set
			{
				NotifyPropertyChanged("Detail");
			}
		}

		/// <summary>
		/// Looks the cube up by name and copies its current extended name onto the parameter before
		/// rebuilding Detail. It returns empty when the dictionary or the cube is missing and
		/// leaves the parameter as it was when the name is not found.
		/// </summary>
		public override string RefreshActionDetail(Procedure procedure, DataDictionary dd)
		{
			if (dd == null || _cube == null)
			{
				return string.Empty;
			}
			Cube c = dd.GetCube(_cube.CubeName);
			if (c != null)
			{
				_cube.CubeExtended = c.Extended;
			}
			return Detail;
		}

        public ClearCubeAction() : base() { }

        public ClearCubeAction(string dbName, Cube cube) : base()
		{
			this.DatabaseName = dbName;
			this.Cube = new CubeParameter(cube);
		}

		public ClearCubeAction(string dbName, CubeParameter cubeParams) : base()
		{
			this.DatabaseName = dbName;
			this.Cube = cubeParams;
		}

		public override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.UnSpecified;
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			ProcedureActionResponse response = new ProcedureActionResponse();
			// VarianceMode None clears cube data through the procedure interface with the context
			// filters. Any other mode clears the variance through the server service, which is
			// given neither the filters nor UseFiltersOnClear.
			if (Cube.VarianceMode == VarianceModeEnum.None)
			{
				response.ServerResponse = BoardServerProcedureInterface.ClearCube(context, context.Filters, DatabaseName, context.Procedure.Description, context.User, Cube.CubeName, UseFiltersOnClear);
			}
			else
			{
				response.ServerResponse = ServiceLocator.BoardServerService.ClearVariance(DatabaseName, Cube.CubeName, Cube.VarianceMode);
			}
			response.NextAction = context.Procedure.NextAction(this);
			return response;
		}
	}

	/// <summary>
	/// Entity itself is not written to XML; it is saved as the Tree attribute through
	/// EntityForScript, which holds the entity's extended name.
	/// </summary>
	[Serializable]
	public sealed class ClearEntityAction : AbstractAction
	{
		EntityParameter _entity;
		public override string Name
		{
			get
			{
				return Localize.Me("Clear entity");
			}
		}
		[XmlIgnore]
		public EntityParameter Entity
		{
			get { return _entity; }
			set
			{
				_entity = value;
				NotifyPropertyChanged("Entity");
			}
		}
		[XmlAttribute("Tree")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SkipChangeTracking]
		public string EntityForScript
		{
			get
			{
				if (Entity == null)
				{
					return string.Empty;
				}
				return Entity.EntityExtended;
			}
			// The extended name is turned back into an Entity only on a client whose available
			// databases contain DatabaseName, so DatabaseName must already be set. Otherwise, or
			// when no entity matches, Entity stays unchanged and only a notification is raised.
			set
			{
				if (!BoardContext.Current.IsServer && BoardContext.Current.AvailableDatabases.Contains(this.DatabaseName))
				{
					Entity ent = BoardContext.Current.GetDataDictionary(this.DatabaseName).Entities_NormalAll.FirstOrDefault(x => x.Extended == value);
					if (ent != null)
					{
						Entity = new EntityParameter(ent);
					}
				}
				NotifyPropertyChanged("EntityForScript");
			}
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Detail
		{
			get
			{
				if (Entity != null)
				{
					return Entity.ToString();
				}
				return string.Empty;
			}
			set
			{
				NotifyPropertyChanged("Detail");
			}
		}

		/// <summary>
		/// Unlike the cube variant, this looks the entity up by index rather than by name, then
		/// copies its current extended name.
		/// </summary>
		public override string RefreshActionDetail(Procedure procedure, DataDictionary dd)
		{
			if (dd == null || _entity == null)
			{
				return string.Empty;
			}
			Entity e = dd.GetEntity(_entity.EntityIdx);
			if (e != null)
			{
				_entity.EntityExtended = e.Extended;
			}
			return Detail;
		}

        public ClearEntityAction() : base() { }

        public ClearEntityAction(string dbName, Entity entity) : base()
		{
			DatabaseName = dbName;
			Entity = new EntityParameter(entity);
		}

		public override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.Server;
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			return new ProcedureActionResponse
			{
				ServerResponse = BoardServerInterface.BoardServerProcedureInterface.ClearEntity(context, DatabaseName, context.Procedure.Description, context.User, Entity.EntityIdx),
				NextAction = context.Procedure.NextAction(this)
			};
		}
	}

	#endregion

	#region CLIENT ACTIONS

	/// <summary>
	/// Runs on the client, asynchronously unless AsynchronousExecution is turned off. Execute
	/// passes the current working directory as the command's path.
	/// </summary>
	[Serializable]
	public class ClientCommandAction : AbstractAction
	{
		string m_Command;

		bool m_Asynchronous = true;
		public bool AsynchronousExecution
		{
			get { return m_Asynchronous; }
			set
			{
				m_Asynchronous = value;
				NotifyPropertyChanged("AsynchronousExecution");
			}
		}

		public string ClientCommand
		{
			get
			{
				if (m_Command == null)
				{
					m_Command = string.Empty;
				}
				return m_Command;
			}
			set
			{
				m_Command = value;
				NotifyPropertyChanged("ClientCommand");
			}
		}

		public override string Name
		{
			get { return Localize.Me("Client command"); }
		}

		[XmlIgnore]
		public override string Detail
		{
			get { return ClientCommand; }
			set { NotifyPropertyChanged("Detail"); }
		}

        public ClientCommandAction() : base() { }

		public override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.Client;
		}

		/// <summary>
		/// Unlike the interactive steps, a command does not save the context after it runs.
		/// </summary>
		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool SaveContextAfterExecution
		{
			get { return false; }
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			return CommandActionUtils.ManageCommandExecution(context, this, ClientCommand, Environment.CurrentDirectory, DatabaseName, AsynchronousExecution);
		}
	}
	
    public class CommandActionUtils
	{
        /// <summary>
        /// Takes the screen name and server filters from the current screen; with no screen, it
        /// asks the server for the selection instead and leaves screenName null. The command's
        /// substitution tokens are then filled from those values, the context filters, and the
        /// context user or, if that is empty, the current username.
        /// </summary>
        public static ProcedureActionResponse ManageCommandExecution(ProcedureContext context, AbstractAction action, string commandText, string path, string databaseName, bool async)
        {
            Screen screen = BoardContext.Current.CurrentScreen;
            string screenName = null;
            ServerFilters serverFilters = null;

            if (screen != null)
            {
                screenName = screen.ScreenName;
                serverFilters = screen.ServerFilters;
            }
            else
            {
                ActionResponse sr = BoardServerInterface.BoardServerProcedureInterface.Selection(context, databaseName, context.Procedure.Description, context.User, false);
				// A direct cast, so a response that is not a SelectResponse throws
				// InvalidCastException here.
				serverFilters = ((SelectResponse)sr).ServerFilters;
            }

            string completeCommandText = BoardClientUtils.ParseSubtitutionString(commandText, screenName, databaseName: databaseName, filters: context.Filters, serverFilters: serverFilters, userName: (string.IsNullOrEmpty(context.User)) ? BoardContext.Current.GetCurrentUsername() : context.User, localizer: Localize.Localizer, capsuleFunction: Localize.CapsuleWithCheckDesignMode);

			if (async)
			{
				ShellCommands.ExecuteCommandAsync(completeCommandText, path);
			}
			else
			{
				ShellCommands.ExecuteCommandSync(completeCommandText, path);
			}
            // Only NextAction is set; nothing about the command's run is reported back.
            ProcedureActionResponse response = new ProcedureActionResponse { NextAction = context.Procedure.NextAction(action) };

            return response;
        }
    
	}

	/// <summary>
	/// Export step that writes the current screen, with formulas, to FilePath.
	/// </summary>
	[Serializable]
	public class ExcelWithFormulasExportAction : AbstractExportAction
	{
		public override string Name
		{
			get
			{
				return "Export screen to Excel using Excel Formulas";
			}
		}

		/// <summary>
		/// OperationCompleted is set even when no screen is open and nothing is exported, so the
		/// polling in Execute ends instead of waiting.
		/// </summary>
		protected override void InteractiveStep(ProcedureContext context)
		{
			if (BoardContext.Current.CurrentScreen != null)
			{
				BoardClientLibrary.WorkspaceCommands.GenerateExcelWithFormulas.Execute(FilePath, BoardContext.Current.MainWindow);
			}
			OperationCompleted = true;
		}


		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override PrintType PrintType
		{
			get { return PrintType.ExcelWithFormulasExport; }
		}

		/// <summary>
		/// Runs after the polling ends and only names the following step.
		/// </summary>
		protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
		{
			return new ProcedureActionResponse { NextAction = context.Procedure.NextAction(this) };
		}
	}

	#endregion
}
