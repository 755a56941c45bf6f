/*
 * Server-side step that asks the board server to reload every cube of DatabaseName from the input
 * path. It can clear the cubes first and delete the source ASCII files afterwards. AllReloadPath
 * is a display-only string built from the database name, and Detail turns the two flags into text.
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
	public class ReloadAllCubesAction : AbstractReloadAction {
		private bool m_ClearBeforeLoad = true;
		private bool m_DeleteAsciiFiles;

		public override string Name {
			get { return Localize.Me("Reload cubes"); }
		}

		[XmlAttribute]
		public override string DatabaseName {
			get { return base.DatabaseName; }
			// AllReloadPath is computed from DatabaseName, so changing the database raises a
			// notification for AllReloadPath and bound displays of the path update.
			set {
				base.DatabaseName = value;
				NotifyPropertyChanged("AllReloadPath");
			}
		}

		[SkipChangeTracking]
		[XmlIgnore]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string AllReloadPath {
			// For a database named Sales this reads the localized "Path:" prefix followed by
			// Board\Dataset\Sales\All\Cubes.
			get { return Localize.Me("Path:") + " Board\\Dataset\\" + DatabaseName + "\\All\\Cubes"; }
		}

		public bool ClearBeforeLoadCubes {
			get { return m_ClearBeforeLoad; }
			set {
				m_ClearBeforeLoad = value;
				NotifyPropertyChanged("ClearBeforeLoadCubes");
			}
		}

		public bool DeleteASCIIFilesCubes {
			get { return m_DeleteAsciiFiles; }
			set {
				m_DeleteAsciiFiles = value;
				NotifyPropertyChanged("DeleteASCIIFilesCubes");
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		public override string Detail {
			get {
				// The combined case is tested first so its message wins. With the defaults (clear
				// on, delete off) the detail is "Clear before loading".
				if (DeleteASCIIFilesCubes && ClearBeforeLoadCubes)
					return Localize.Me("Clear before loading and then delete all ASCII files");
				if (DeleteASCIIFilesCubes)
					return Localize.Me("Delete all ASCII files");
				if (ClearBeforeLoadCubes)
					return Localize.Me("Clear before loading");
				return string.Empty;
			}
			set { base.Detail = value; }
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {
			var response = new ProcedureActionResponse {
				ServerResponse =
					BoardServerProcedureInterface.ReloadAllCubes(DatabaseName, context.Procedure.Description, context.User,
						ClearBeforeLoadCubes, DeleteASCIIFilesCubes, InputPath),
				NextAction = context.Procedure.NextAction(this)
			};

			return response;
		}
	}
}
