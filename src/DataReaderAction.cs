/*
 * Defines a shared base and four data read steps, one each for SAP, SQL, BoardConnector and ASCII.
 * Each one calls BoardServerProcedureInterface.DataRead with the context filters, database,
 * procedure description, user, protocol index and its own protocol type. It returns that result
 * together with the procedure's next action. The base holds the common options and builds Detail
 * from ProtocolName and the selection flag. The SQL and ASCII steps fill in a missing ProtocolName
 * from the server using the protocol index. The ASCII step also picks a file route from NewPath or
 * File and expands it before the call.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Action;
using Procedures.Interfaces;
using Procedures.Interfaces.DataRead;
using BoardServerInterface;

namespace Procedures.Action
{
	[Serializable]
	public abstract class AbstractDataReaderAction : AbstractAction
	{
        bool m_OnErrorStop = false;
		bool m_LogFileDo = false;
		/// <summary>
		/// A protocol index of 0 is never looked up in RefreshActionDetail; only positive values
		/// trigger a title lookup.
		/// </summary>
		int _ProtocolIdx = 0;
		string _protocolName;
		bool _useFiltersOnDataRead = false;
        
        [XmlAttribute]
		public bool UseFiltersOnDataRead
		{
			get { return _useFiltersOnDataRead; }
			set 
			{
				_useFiltersOnDataRead = value;
				NotifyPropertyChanged("UseFiltersOnDataRead");
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore, SkipChangeTracking]  
        public override string Detail
        {
            get 
			{
				// For example, ProtocolName "Daily" with the flag set gives "Daily (use current
				// selection)" in localized form. A null name without the flag returns null.
				if (UseFiltersOnDataRead)
				{ 
					return ProtocolName + " " + Localize.Me("(use current selection)");
				}
				
				return ProtocolName;
			
			}

            set { }
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string ProtocolName
		{
			get { return _protocolName; }
			set 
			{
				_protocolName = value;
				NotifyPropertyChanged("ProtocolName");
				// Detail is raised as well, because it is built from the protocol name.
				NotifyPropertyChanged("Detail");
			}
		}

		public int ProtocolIdx
        {
            get
            {
                return _ProtocolIdx;
            }
            set
            {
                _ProtocolIdx = value;
                NotifyPropertyChanged("ProtocolIdx");
            }
        }
		
		public bool OnErrorStop
		{
			get
			{
				return m_OnErrorStop;
			}

			set
			{
				m_OnErrorStop = value;
				NotifyPropertyChanged("OnErrorStop");
			}
		}

        public bool LogFileDo
		{
			get
			{
				return m_LogFileDo;
			}

			set
			{
				m_LogFileDo = value;
				NotifyPropertyChanged("LogFileDo");
			}
		}

		public override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.Server;
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool SaveContextAfterExecution
		{
			get { return true; }
		}
	}
	
	#region BoardSAP
	[Serializable]
	public sealed class SAPDataReaderAction : AbstractDataReaderAction, IDataReaderAction
	{
        /// <summary>
        /// SAP parameter, passed in the route position of DataRead.
        /// </summary>
        string _parameter;

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			// Initializers run in order, so the next action is resolved before the server read
			// starts.
			var response = new ProcedureActionResponse()
			{
				NextAction = context.Procedure.NextAction(this),
				
				ServerResponse = BoardServerProcedureInterface.DataRead(context, context.Filters, DatabaseName, context.Procedure.Description, context.User, ProtocolIdx, ProtocolType, Parameter, 
                OnErrorStop, LogFileDo, UseFiltersOnDataRead)
			};
			
			return response;
		}

		public DataReadProtocolType ProtocolType
		{
			// SAP reads are sent with the ASCII protocol type.
			get { return DataReadProtocolType.ASCII; }
		}

		public override string Name
		{
			get { return Localize.Me("SAP Data Read"); }
		}

		public string Parameter
		{
			get
			{
				return _parameter;
			}

			set
			{
				_parameter = value;
				NotifyPropertyChanged("Parameter");
			}
		}
	}
	#endregion

	#region SQL
	[Serializable]
	public sealed class SQLDataReaderAction : AbstractDataReaderAction, IDataReaderAction
	{
		public override string Name
		{
			get { return Localize.Me("SQL Data Read"); }
		}
		
		public override string RefreshActionDetail(Procedure procedure, DataDictionary dd)
		{ 
			try
			{
				// A lookup happens only for a positive index with no name yet. Any exception,
				// including a null protocol failing on Title, leaves the name empty, so the next
				// refresh tries again.
				if (ProtocolIdx > 0 &&
					string.IsNullOrEmpty(ProtocolName))
				{
					ODBCDataReadProtocol odbcProtocol = BoardServerInterface.BoardServerInterface.DataReader_GetODBCProtocol(DatabaseName, ProtocolIdx);
					
					ProtocolName = odbcProtocol.Title;
				}
			}
			catch
			{
				ProtocolName = string.Empty;
			}

			return Detail;
		}


		public DataReadProtocolType ProtocolType
		{
			get { return DataReadProtocolType.SQL; }
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			var response = new ProcedureActionResponse()
			{
				NextAction = context.Procedure.NextAction(this),
				
				ServerResponse = BoardServerProcedureInterface.DataRead(context, context.Filters, DatabaseName, context.Procedure.Description, context.User, ProtocolIdx, ProtocolType, null,
                OnErrorStop, LogFileDo, UseFiltersOnDataRead)
			};
			
			return response;
		}
	}
	#endregion

	#region BoardConnector
	[Serializable]
	public sealed class BoardConnectorDataReaderAction : AbstractDataReaderAction, IDataReaderAction
	{
		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			var response = new ProcedureActionResponse()
			{
				NextAction = context.Procedure.NextAction(this),
				ServerResponse = BoardServerProcedureInterface.DataRead(context, context.Filters, DatabaseName, context.Procedure.Description, context.User, ProtocolIdx, ProtocolType, null,
                OnErrorStop, LogFileDo, UseFiltersOnDataRead)
			};

			return response;
		}

		public DataReadProtocolType ProtocolType
		{
			get { return DataReadProtocolType.BOARDCONNECTOR; }
		}

		public override string Name
		{
			get { return Localize.Me("BoardConnector Data Read"); }
		}
	}
	#endregion

	#region ASCII
	[Serializable]
	public class ASCIIDataReaderAction : AbstractDataReaderAction, IDataReaderAction
	{
		DataReaderFile _file;
		string m_NewPath;

		/// <summary>
		/// Marked obsolete as an error, so code that references it no longer compiles. It always
		/// reads null, ignores assignments and is excluded from XML.
		/// </summary>
		[XmlIgnore]
		[Obsolete("Non piu' usate, creavano un bug", true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SkipChangeTracking]		
		public string Path
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// A non-empty NewPath takes precedence over File when Execute picks the route.
		/// </summary>
		public string NewPath
		{
			get
			{
				return m_NewPath;
			}
			set
			{
				m_NewPath = value;
				NotifyPropertyChanged("NewPath");
			}
		}

		public override string RefreshActionDetail(Procedure procedure, DataDictionary dd)
		{
			try
			{
				// Same lookup rule as the SQL step, but it uses the ASCII protocol list.
				if (ProtocolIdx > 0 &&
												string.IsNullOrEmpty(ProtocolName))
				{
					AsciiDataReadProtocol asciiProtocol = BoardServerInterface.BoardServerInterface.DataReader_GetAsciiProtocol(DatabaseName, ProtocolIdx);

					ProtocolName = asciiProtocol.Title;
				}
			}
			catch
			{
				ProtocolName = string.Empty;
			}

			return Detail;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore, SkipChangeTracking]
		[Obsolete("Non piu' usate, creavano un bug", true)]
		public string Pattern
		{
			get
			{
				return null;
			}

			set
			{
			}
		}

		public override string Name
		{
			get { return Localize.Me("ASCII Data Read"); }
		}

		public DataReadProtocolType ProtocolType
		{
			get { return DataReadProtocolType.ASCII; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DataMember]
		public DataReaderFile File
		{
			get
			{
				return _file;
			}

			set
			{
				_file = value;
				NotifyPropertyChanged("File");
			}
		}

		public override string ToString()
		{
			// Wraps Detail in a localized "ASCIIDataReader {0}" pattern.
			return string.Format(Localize.Me("ASCIIDataReader {0}"), Detail);
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			var response = new ProcedureActionResponse
			{
				NextAction = context.Procedure.NextAction(this)
			};


			var route = string.Empty;

			// With an empty NewPath and a File set, the READALLFILES marker becomes "all" and any
			// other path is used as given. With an empty NewPath and no File, the route stays null
			// or empty.
			if ((string.IsNullOrEmpty(this.NewPath)) && (this.File != null))
			{ 
				route = ((this.File.Path == BoardSharedStructures.AsciiDataReadProtocol.READALLFILES) ? "all" : this.File.Path);
			}
			else
			{ 
				route = NewPath;
			}

			if (!string.IsNullOrEmpty(route))
			{
				// Only a non-empty route is expanded against the context; an empty one is sent
				// unchanged.
				route = Utils.ParseFilePath(route, context);
			}

			response.ServerResponse = BoardServerProcedureInterface.DataRead(context, context.Filters, DatabaseName, context.Procedure.Description, context.User, ProtocolIdx, ProtocolType, route,
                OnErrorStop, LogFileDo, UseFiltersOnDataRead);

			return response;
		}
	}
	#endregion
}
