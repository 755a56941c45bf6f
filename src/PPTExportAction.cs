using BoardBaseClasses;
using BoardClientLibrary;
using BoardUtilities;
using BoardUtilities.Globalization;
using System;
using System.Security.Permissions;
using System.Windows;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Procedures.Action
{
    /// <summary>
    /// Exports the current screen to PowerPoint, overriding the screen's PPT path for this run only
    /// when FilePath is set.
    /// </summary>
    [Serializable]
    public class PPTExportAction : AbstractExportAction
    {
        public override string Name
        {
            get
            {
                return "Export screen to PowerPoint";
            }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            if (BoardContext.Current.CurrentScreen != null)
            {
                string tempPath = null;
                bool changed = false;
                // If FilePath is null or empty, the screen's own PPT path is used as it is.
                if (!String.IsNullOrEmpty(FilePath))
                {
                    tempPath = BoardContext.Current.CurrentScreen.SavePPTFilePath;
                    BoardContext.Current.CurrentScreen.SavePPTFilePath = FilePath;
                    changed = true;
                }

                DocumentGeneration.GeneratePPT(BoardContext.Current.CurrentScreen, this);

                // The previous PPT path, which may be null, is restored only after GeneratePPT
                // returns normally. An exception leaves FilePath on the screen.
                if (changed)
                {
                    BoardContext.Current.CurrentScreen.SavePPTFilePath = tempPath;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        public override PrintType PrintType
        {
            get { return PrintType.PPT; }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
