/*
 * Interactive client step that refreshes a Microsoft Office file at FilePath through
 * DocumentGeneration.RefreshOfficeFile, optionally printing and saving it. It first checks that
 * the license allows broadcasting and that a path is set, and reports every failure through
 * StepFailedMessage. The context filters are passed as the data selection only when
 * ApplyDataSelection is on, and the action passes itself to the refresh call. OperationCompleted
 * marks the end of a refresh attempt, and the context is not saved afterwards.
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
	public class RefreshOfficeFilesAction : AbstractInteractiveAction, ISyncronizedAction {
		private bool m_OperationCompleted;
		private string m_filePath;
		private bool m_printFile;
		private bool m_saveFile;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		public bool OperationCompleted {
			get { return m_OperationCompleted; }
			set {
				m_OperationCompleted = value;
				NotifyPropertyChanged("OperationCompleted");
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		public override string Detail {
			get { return FilePath; }
			set { NotifyPropertyChanged("Detail"); }
		}

		public override string Name {
			get { return "Refresh MS Office Files"; }
		}

		public string FilePath {
			get { return m_filePath; }
			set {
				m_filePath = value;
				NotifyPropertyChanged("FilePath");
			}
		}

		public bool PrintFile {
			get { return m_printFile; }
			set {
				m_printFile = value;
				NotifyPropertyChanged("PrintFile");
			}
		}

		public bool SaveFile {
			get { return m_saveFile; }
			set {
				m_saveFile = value;
				NotifyPropertyChanged("SaveFile");
			}
		}


		/// <summary>
		/// True by default, so new actions pass the procedure filters to the refresh.
		/// </summary>
		private bool m_ApplyDataSelection = true;
		public bool ApplyDataSelection {
			get { return m_ApplyDataSelection;}
			set {
				m_ApplyDataSelection = value;
				NotifyPropertyChanged("ApplyDataSelection");
			}
		}


		protected override void InteractiveStep(ProcedureContext context) {
			// Errors are appended rather than reported one at a time. With no broadcasting license
			// and no path, the message holds both texts.
			string errors = "";
			if (!BoardContext.Current.IsBroadcastingEnabled)
				errors += Localize.Me("The current license does not allow to do broadcasting.\r\n");
			if (String.IsNullOrEmpty(FilePath))
				errors += Localize.Me("Please specify a path");
			if (!String.IsNullOrEmpty(errors)) {
				StepFailedMessage = errors;
				return;
			}

			try {
				// the closing of the application is synchronized as a different method 
				// to avoid the server to be stalled by the Excel exit
				if (!ApplyDataSelection)
					DocumentGeneration.RefreshOfficeFile(FilePath,null, this, PrintFile, SaveFile);
				else
					DocumentGeneration.RefreshOfficeFile(FilePath, context.Filters, this, PrintFile, SaveFile);
			} catch (Exception ex) {
				// A failure during the refresh becomes the step's failure message instead of
				// propagating.
				StepFailedMessage = ex.Message;
			} finally {
				// This is set even after an exception. The validation return above leaves it
				// unchanged, so it marks only an attempted refresh.
				OperationCompleted = true;
			}
		}

		protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context) {

			var res = new ProcedureActionResponse {
				NextAction = context.Procedure.NextAction(this)
			};

			return res;
		}

		public override bool SaveContextAfterExecution {
			get { return false; }
		}
	}
}
