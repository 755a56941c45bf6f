/*
 * Server-side step that asks the board server to reload every tree of DatabaseName from the input
 * path. It can clear the trees before loading and delete the ASCII source files afterwards.
 * AllReloadPath is a display-only path built from the database name, and Detail describes the
 * chosen flags.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Interfaces;

namespace Procedures.Action {
	[Serializable]
	public class ReloadAllTreesAction : AbstractReloadAction {
		private bool m_ClearBeforeLoad = true;
		private bool m_DeleteAsciiFiles;

		public override string Name {
			get { return Localize.Me("Reload trees"); }
		}

		[XmlAttribute]
		public override string DatabaseName {
			get { return base.DatabaseName; }
			// The displayed path depends on the database name, so a new name raises a notification
			// for AllReloadPath.
			set {
				base.DatabaseName = value;
				NotifyPropertyChanged("AllReloadPath");
			}
		}

		[XmlIgnore]
		[SkipChangeTracking]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AllReloadPath {
			// For a database named Sales the text ends in Board\Dataset\Sales\All\Trees after the
			// localized "Path:" prefix.
			get { return Localize.Me("Path:") + " Board\\Dataset\\" + DatabaseName + "\\All\\Trees"; }
		}

		public bool ClearBeforeLoad {
			get { return m_ClearBeforeLoad; }
			set {
				m_ClearBeforeLoad = value;
				NotifyPropertyChanged("ClearBeforeLoad");
			}
		}

		public bool DeleteASCIIFiles {
			get { return m_DeleteAsciiFiles; }
			set {
				m_DeleteAsciiFiles = value;
				NotifyPropertyChanged("DeleteASCIIFiles");
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		public override string Detail {
			get {
				// Both flags together are tested first. With neither set the detail is empty, and
				// with the defaults it reads "Clear before loading".
				if (DeleteASCIIFiles && ClearBeforeLoad)
					return Localize.Me("Clear before loading and then delete all ASCII files");
				if (DeleteASCIIFiles)
					return Localize.Me("Delete all ASCII files");
				if (ClearBeforeLoad)
					return Localize.Me("Clear before loading");
				return string.Empty;
			}
			set { base.Detail = value; }
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {
			var response = new ProcedureActionResponse {
				ServerResponse =
					BoardServerProcedureInterface.ReloadAllTrees(DatabaseName, context.Procedure.Description, context.User,
						ClearBeforeLoad, DeleteASCIIFiles, InputPath),
				NextAction = context.Procedure.NextAction(this)
			};

			return response;
		}
	}
}
