using BoardBaseClasses;
using BoardClientLibrary;
using BoardUtilities;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Procedures.Action
{
    /// <summary>
    /// Exports the current screen to XPS, using the same temporary path override as the other
    /// screen exports.
    /// </summary>
    [Serializable]
    public class XPSExportAction : AbstractExportAction
    {
        public override string Name
        {
            get
            {
                return "Export screen to XPS";
            }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            if (BoardContext.Current.CurrentScreen != null)
            {
                string tempPath = null;
                bool changed = false;
                // A FilePath that is null or empty leaves the screen's XPS path untouched.
                if (!String.IsNullOrEmpty(FilePath))
                {
                    tempPath = BoardContext.Current.CurrentScreen.SaveXPSFilePath;
                    BoardContext.Current.CurrentScreen.SaveXPSFilePath = FilePath;
                    changed = true;
                }

                DocumentGeneration.GenerateXPS(BoardContext.Current.CurrentScreen, this);

                // The old XPS path is put back only on a normal return from GenerateXPS. An
                // exception skips this restore.
                if (changed)
                {
                    BoardContext.Current.CurrentScreen.SaveXPSFilePath = tempPath;
                }
            }
        }

        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override PrintType PrintType
        {
            get { return PrintType.XPS; }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
