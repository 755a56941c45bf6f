/*
 * Defines the base type for procedure steps and one concrete server step. Each step carries an
 * identity Guid used for equality and hashing, plus comment, database, detail and flag properties
 * whose setters raise change notifications for bound views. The string getters turn a stored null
 * into an empty string. Subclasses supply Name and Execute, which takes a ProcedureContext and
 * returns a ProcedureActionResponse naming the following step through
 * context.Procedure.NextAction. GetProcedureExecutionSide, SecurityCritical, UnclearableAction and
 * SaveContextAfterExecution are defaults that a subclass overrides to change how the step is run.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using BoardBaseClasses;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using System.Xml.Serialization;
using Procedures.Interfaces;

namespace Procedures.Action
{
	/// <summary>
	/// Equality and hashing rest on ID alone, so two instances with the same Guid count as the same
	/// action in hashed collections even when their other properties differ.
	/// </summary>
	[Serializable]
	public abstract class AbstractAction : BoardBindableClass, ISimpleAction, IItem, ITreeListViewItem, IAction
	{
		#region SERVER-SIDE PORTION
		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public abstract string Name { get; }

		public abstract ProcedureActionResponse Execute(ProcedureContext context);

		/// <summary>
		/// Empty until assigned; the constructor sets a fresh Guid, and the ID getter fills one in
		/// if it is still empty.
		/// </summary>
		Guid m_id;
		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Guid ID
		{
			get
			{
				//for retro compatibility (from version 6.5.8) , generate a GUID for actions coming from older .capsule files
				if (m_id == Guid.Empty)
				{
					// Stored, not just returned, so later reads give the same value; otherwise
					// each read would yield a new ID and Equals and GetHashCode would disagree
					// between calls.
					m_id = Guid.NewGuid();
				}
				return m_id;
			}
			set
			{
				m_id = value;
				NotifyPropertyChanged("ID");
			}
		}

		#endregion

		#region COMMON PORTION
		string m_Comment;
		[XmlAttribute, DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string Comment
		{
			get
			{
				// Assigning null is allowed; the next read turns it into an empty string, so
				// callers and bindings never receive null.
				if (m_Comment == null)
				{
					m_Comment = string.Empty;
				}
				return m_Comment;
			}
			set
			{
				m_Comment = value;
				NotifyPropertyChanged("Comment");
			}
		}

		string m_DelegatedUser;
		[XmlIgnore]
		public string DelegatedUser
		{
			get
			{
				return m_DelegatedUser ?? (m_DelegatedUser = string.Empty);
			}
			set
			{
				m_DelegatedUser = value;
				NotifyPropertyChanged("DelegatedUser");
			}
		}


		string m_DatabaseName;
		[XmlAttribute]
		public virtual string DatabaseName
		{
			get
			{
				if (m_DatabaseName == null)
				{
					m_DatabaseName = string.Empty;
				}
				return m_DatabaseName;
			}
			set
			{
				m_DatabaseName = value;
				NotifyPropertyChanged("DatabaseName");
				// The designer's configuration panel depends on the chosen database, so a change
				// here also tells that binding to refresh.
				NotifyPropertyChanged("ConfigurationPanelForDesigner");
			}
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual string Detail
		{
			get
			{
				if (m_Detail == null)
				{
					m_Detail = string.Empty;
				}
				return m_Detail;
			}
			set
			{
				m_Detail = value;
				NotifyPropertyChanged("Detail");
			}
		}
		/// <summary>
		/// Protected so that subclasses overriding Detail can still reach the stored text directly.
		/// </summary>
		protected string m_Detail;
		
		/// <summary>
		/// Fixed to false here; an action is marked security critical only by a subclass override.
		/// </summary>
		[XmlIgnore]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool SecurityCritical
		{
			get { return false; }
		}

		[XmlIgnore]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool UnclearableAction
		{
			get { return false; }
		}

		bool m_IsDisabled = false;
		[XmlAttribute, DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public bool IsDisabled
		{
			get { return m_IsDisabled; }
			set
			{
				m_IsDisabled = value;
				NotifyPropertyChanged("IsDisabled");
			}
		}

		bool m_IsBreakpointEnabled = false;
		[XmlAttribute, DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public bool IsBreakpointEnabled
		{
			get { return m_IsBreakpointEnabled; }
			set
			{
				m_IsBreakpointEnabled = value;
				NotifyPropertyChanged("IsBreakpointEnabled");
			}
		}
		/// <summary>
		/// The Obsolete attribute has its error flag set, so any source reference fails to compile;
		/// the getter returns 0 and the setter only raises a notification.
		/// </summary>
		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Do not use this property", true)]
		public int Index
		{
			get
			{
				return 0;
			}
			set
			{
				NotifyPropertyChanged("Index");
			}
		}

		/// <summary>
		/// False by default; client interactive, extract and reload steps override it to true.
		/// </summary>
		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool SaveContextAfterExecution
		{
			get { return false; }
		}
		/// <summary>
		/// Get Execution side of this action
		/// This method can be overriden and is called for every action that is registered to the Actions list.
		/// In this case, client actions must return ProcedureExecutionSide.Client, and server actions must return ProcedureExecutionSide.Server.
		/// </summary>
		/// <returns></returns>
		public virtual ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.UnSpecified;
		}

		/// <summary>
		/// Clears the context's call stack and returns a freshly built response without setting
		/// NextAction.
		/// </summary>
		public ProcedureActionResponse ExitProcedure(ProcedureContext context)
		{
			context.CallStack.Clear();
			ProcedureActionResponse response = new ProcedureActionResponse();
			return response;
		}

		/// <summary>
		/// Actions compare by ID only; any argument that is not an AbstractAction falls back to the
		/// base class's Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is AbstractAction)
			{
				return ((AbstractAction) obj).ID == ID;
			}
			else
			{
				return base.Equals(obj);
			}
		}

		/// <summary>
		/// Hashes the same ID that Equals compares, so equal actions hash equally; reading ID here
		/// may first generate it if it was empty.
		/// </summary>
		public override int GetHashCode()
		{
			return ID.GetHashCode();
		}

		#endregion

		public AbstractAction()
		{
			//Ensure GUID is build for new instances
			m_id = Guid.NewGuid();
		}

		/// <summary>
		/// The default ignores both arguments and returns Detail; subclasses override it to refresh
		/// cached names from the data dictionary before building the text.
		/// </summary>
		public virtual string RefreshActionDetail(Procedure procedure, DataDictionary dd)
		{
			return Detail;
		}
	}

	/// <summary>
	/// Runs on the server. Execute sends FileToLoad, Protocol and CubeReplace for the procedure's
	/// default database, not for this action's DatabaseName.
	/// </summary>
	[Serializable]
	public class ExecuteValetAction : AbstractAction
	{
		private string _fileToLoad;
		private string _protocol;
		private bool _cubeReplace;
		
		public string FileToLoad
		{
			get { return _fileToLoad; }
			set
			{
				_fileToLoad = value;
				NotifyPropertyChanged("FileToLoad");
			}
		}

		public string Protocol
		{
			get { return _protocol; }
			set
			{
				_protocol = value;
				NotifyPropertyChanged("Protocol");
			}
		}

		public bool CubeReplace
		{
			get { return _cubeReplace; }
			set
			{
				_cubeReplace = value;
				NotifyPropertyChanged("CubeReplace");
			}
		}

		public override string Name
		{
			get
			{
				return Localize.Me("Execute Valet");
			}
		}

		public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.Server;
		}
				
		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			ProcedureActionResponse response = new ProcedureActionResponse();

			// The assignment goes through the setter, so a null Protocol becomes an empty string
			// for later runs as well and raises a change notification.
			if (Protocol == null) Protocol = "";

			// The encoding name is fixed to utf-8 for every call.
			response.ServerResponse = BoardServerInterface.BoardServerInterface.ExecuteValetProcedure(context.Procedure.DefaultDatabase, FileToLoad, Protocol, CubeReplace, "utf-8");
			response.NextAction = context.Procedure.NextAction(this);
			return response;
		}
	}
}
