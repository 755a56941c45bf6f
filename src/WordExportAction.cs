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
    /// Exports the current screen to Word, temporarily pointing the screen's SaveDocFilePath at
    /// FilePath when FilePath is set.
    /// </summary>
    [Serializable]
    public class WordExportAction : AbstractExportAction
    {
        public override string Name
        {
            get
            {
                return "Export screen to Word";
            }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            if (BoardContext.Current.CurrentScreen != null)
            {
                string tempPath = null;
                bool changed = false;
                // A FilePath that is null or empty leaves the screen's Word path untouched.
                if (!String.IsNullOrEmpty(FilePath))
                {
                    tempPath = BoardContext.Current.CurrentScreen.SaveDocFilePath;
                    BoardContext.Current.CurrentScreen.SaveDocFilePath = FilePath;
                    changed = true;
                }

                DocumentGeneration.GenerateWord(BoardContext.Current.CurrentScreen, this);

                // The old Word path, which may be null, is restored only after GenerateWord
                // returns normally. An exception skips the restore.
                if (changed)
                {
                    BoardContext.Current.CurrentScreen.SaveDocFilePath = tempPath;
                }
            }
        }

        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override PrintType PrintType
        {
            get { return PrintType.Word; }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
