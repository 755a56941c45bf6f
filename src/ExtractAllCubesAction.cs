/*
 * Defines a step that extracts every cube of a database through
 * BoardServerProcedureInterface.ExtractAllCubes, passing the procedure's description and user. The
 * output file is expanded against the context when set, and it is sent with the floating-point
 * flag (true by default) and AllVersions. DetailVersion is the inverse of AllVersions and selects
 * the Detail text. AllExtractPath is a display path derived from DatabaseName, re-notified
 * whenever the database changes.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardServerInterface;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Action;

namespace Procedures.Action
{
	[Serializable]
	public class ExtractAllCubesAction : AbstractExtractAction
	{
		private bool m_AllVersions;
		private bool m_FloatingPoint = true;

		public override string Name
		{
			get { return "Extract cubes"; }
		}

		public ExtractAllCubesAction()
		{ }
        
		public bool AllFloatingPoint
		{
			get
			{
				return m_FloatingPoint;
			}

			set
			{
				m_FloatingPoint = value;
				NotifyPropertyChanged("AllFloatingPoint");
			}
		}

		public bool AllVersions
		{
			get
			{
				return m_AllVersions;
			}

			set
			{
				m_AllVersions = value;
				NotifyPropertyChanged("AllVersions");
				// DetailVersion is derived from this value, so it is notified too.
				NotifyPropertyChanged("DetailVersion");
			}
		}

        [XmlAttribute]
        public override string DatabaseName
        {
            get
            {
                return base.DatabaseName;
            }

            set
            {
                base.DatabaseName = value;
                // AllExtractPath embeds the database name, so it changes with it.
                NotifyPropertyChanged("AllExtractPath");
            }
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore, SkipChangeTracking]  
        public string AllExtractPath
        {
            // For example, database "Sales" gives "Path: Board\Dataset\Sales\All\Cubes", with
            // "Path:" localized.
            get { return Localize.Me("Path:") + " Board\\Dataset\\" + DatabaseName + "\\All\\Cubes"; }
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore, SkipChangeTracking]  
        public override string Detail
        {
			get
			{
				// AllVersions true gives "All versions"; false gives "Detail version".
				if (!DetailVersion)
				{
					return Localize.Me("All versions");
				}

				return Localize.Me("Detail version");
				
			}

            set { }
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SkipChangeTracking] 
		public bool DetailVersion
		{
			get { return !AllVersions; }
			// Only true is acted on: it clears AllVersions. Assigning false changes nothing, so
			// AllVersions itself must be set to turn it back on.
			set { if (value) { AllVersions = false; } }
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{ 
			ProcedureActionResponse response = new ProcedureActionResponse();

			string outputFile = OutputFile;

			if(!string.IsNullOrEmpty(outputFile))
			{
				// An empty output file is passed unchanged; only a set one is expanded against the
				// context.
				outputFile = Utils.ParseFilePath(outputFile, context);
			}

			response.ServerResponse = BoardServerProcedureInterface.ExtractAllCubes(context, DatabaseName, context.Procedure.Description, context.User, outputFile, AllFloatingPoint, AllVersions);
			// The next action is resolved only after the server call returns.
			response.NextAction = context.Procedure.NextAction(this);

			return response;
		}
	}
}
