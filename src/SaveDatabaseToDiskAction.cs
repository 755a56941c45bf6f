/*
 * Server-side step that asks the board server to write DatabaseName, or every database when
 * AllDatabases is set, to disk, and returns the reply with the next action. The context is saved
 * after execution.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardServerInterface;
using BoardSharedStructures;
using BoardSharedStructures.FastTrack;
using BoardUtilities;
using BoardUtilities.Globalization;
using Microsoft.Win32;
using Procedures;
using Procedures.Interfaces;

namespace Procedures.Action {
	[Serializable]
	public class SaveDatabaseToDiskAction : AbstractAction {
		private bool m_AllDataBases;

		public override string Name {
			get { return "Save Database to Disk"; }
		}

		public bool AllDatabases {
			get { return m_AllDataBases; }
			set {
				m_AllDataBases = value;
				NotifyPropertyChanged("AllDatabases");
			}
		}

		public sealed override ProcedureExecutionSide GetProcedureExecutionSide() {
			return ProcedureExecutionSide.Server;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		public override bool SaveContextAfterExecution {
			get { return true; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		public override string Detail {
			get {
				if (m_AllDataBases)
					return Localize.Me("All Databases");
				else
					return "Database: " + DatabaseName;
			}
			// The detail is derived from the flag and the name, so the assigned value is discarded
			// and only a notification is raised.
			set {
				NotifyPropertyChanged("Detail");
			}
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {

			var response = new ProcedureActionResponse {
				ServerResponse = BoardServerProcedureInterface.SaveDatabaseToDisk(context, context.Procedure.Description, context.User, DatabaseName, AllDatabases),
				NextAction = context.Procedure.NextAction(this)
			};

			return response;
		}
	}
}
