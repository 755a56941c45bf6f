/*
 * Exports the current screen to Word as an interactive procedure step. A non-empty FilePath
 * temporarily replaces the screen's SaveDocFilePath while the document is generated, and the
 * screen's own value is restored after. If FilePath is empty, the screen's own path is used.
 * OperationCompleted is set here only in the case where there is no current screen.
 */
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
                // Example: FilePath "notes.docx" with the screen holding "prev.docx" means
                // generation sees "notes.docx" and the screen keeps "prev.docx" afterwards. The
                // changed flag keeps the write-back to overridden paths only.
                if (!String.IsNullOrEmpty(FilePath))
                {
                    tempPath = BoardContext.Current.CurrentScreen.SaveDocFilePath;
                    BoardContext.Current.CurrentScreen.SaveDocFilePath = FilePath;
                    changed = true;
                }

                try
                {
                    // The generator receives the screen and this action.
                    DocumentGeneration.GenerateWord(BoardContext.Current.CurrentScreen, this);
                }
                finally
                {
                    // The old path is put back whenever it was overridden, even if generation throws.
                    if (changed)
                    {
                        BoardContext.Current.CurrentScreen.SaveDocFilePath = tempPath;
                    }
                }
            }
            else
            {
                // With no screen there is nothing to generate, and nothing to wait for.
                OperationCompleted = true;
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
            // Names the next action and nothing else.
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
