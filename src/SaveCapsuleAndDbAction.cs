/*
 * Server-side step that writes a diagnostic zip archive to the board directory. The archive holds
 * each listed database folder, the capsule file when it exists, a metadata text with the server
 * version and screen name, an optional screenshot and the error log. The file name is built from
 * the current time to the minute plus the capsule name, and any existing file with that name is
 * replaced. The snapshot and error log are cleared once the archive is written.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Ionic.Zip;
using Procedures;
using Procedures.Interfaces;
using Procedures.Action;

namespace Procedures.Action {
	[Serializable]
	public class SaveCapsuleAndDBAction : AbstractAction {

		public override string Name {
			get => string.Empty;
		}

		[SkipChangeTracking]
		public string CpsPath { get; set; }

		[DefaultValue(null)]
		[SkipChangeTracking]
		public Byte[] MonitorSnapshot { get; set; }

		[SkipChangeTracking]
		public string ScreenName { get; set; }

		[DefaultValue(null)]
		[SkipChangeTracking]
		public string ErrorLog { get; set; }

		[SkipChangeTracking]
		public string[] Databases { get; set; }

		public override ProcedureExecutionSide GetProcedureExecutionSide() {
			return ProcedureExecutionSide.Server;
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {
			// Path delle cartelle che verranno zippate
			var capsulePath   = BoardCapsuleManager.BoardCapsuleManager.CAPSULE_DIR   + CpsPath;
			// A missing capsule file gives an empty name, so the zip is named by the timestamp
			// alone.
			var capsuleName   = File.Exists(capsulePath) ? Path.GetFileNameWithoutExtension(capsulePath) : string.Empty;

			// Nome del file zip
			var now = DateTime.Now;
			// Date parts are not zero-padded and stop at the minute, so two runs for the same
			// capsule within one minute produce the same name, and the later run replaces the
			// earlier archive.
			var fileName      = $"{BoardCapsuleManager.BoardCapsuleManager.BOARD_DIR}{now.Year}-{now.Month}-{now.Day}-{now.Hour}-{now.Minute} {Utils.ReplaceInvalidFileNameChars(capsuleName)}.zip";

			// Se esiste lo elimino prima di crearne uno nuovo
			if (File.Exists(fileName)) {
				File.Delete(fileName);
			}

			// https://dotnetzip.codeplex.com/wikipage?title=CS-Examples&referringTitle=DotNetZip
			using (ZipFile zip = new ZipFile(System.Text.Encoding.UTF8)) {
				foreach (var database in Databases) {
					var dbPath = BoardCapsuleManager.BoardCapsuleManager.DATABASE_DIR + database + ".hbmp";
					// Each database folder goes under DB\<name>.hbmp inside the archive.
					zip.AddDirectory(dbPath, @"DB\" + database + ".hbmp");
				}
				
				if (File.Exists(capsulePath))
					zip.AddFile(capsulePath, "CPS");

				var metadata = new StringBuilder();
				metadata.AppendLine($"Server version: {Assembly.GetEntryAssembly().GetName().Version}");
				metadata.AppendLine($"Current screen: {ScreenName}");
				// The version comes from the entry assembly of the running process.
				zip.AddEntry("metadata.txt", metadata.ToString(), Encoding.UTF8);

				if (MonitorSnapshot != null) {
					zip.AddEntry("screenshot.png", MonitorSnapshot);
				}
				zip.AddEntry("error-log.txt", ErrorLog, Encoding.UTF8);

				zip.Save(fileName);
			}
			
			// Clearing these means the screenshot bytes and log text do not stay on the action
			// after the archive is saved.
			ErrorLog = null;
			MonitorSnapshot = null;
			
			return new ProcedureActionResponse { NextAction = context.Procedure.NextAction(this) };
		}
	}
}
