/*
 * Exports the current screen to PowerPoint as an interactive procedure step. A non-empty FilePath
 * temporarily takes the place of the screen's SavePPTFilePath during generation and is then
 * swapped back, leaving the screen's own setting as it was. With no FilePath, the screen's path is
 * used. OperationCompleted is set here only when there is no current screen.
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
                // Example: with FilePath "deck.pptx" and the screen holding "old.pptx", generation
                // sees "deck.pptx" and the screen holds "old.pptx" again afterwards. The changed
                // flag keeps an untouched path from being rewritten.
                if (!String.IsNullOrEmpty(FilePath))
                {
                    tempPath = BoardContext.Current.CurrentScreen.SavePPTFilePath;
                    BoardContext.Current.CurrentScreen.SavePPTFilePath = FilePath;
                    changed = true;
                }

                try
                {
                    // The generator receives this action along with the screen.
                    DocumentGeneration.GeneratePPT(BoardContext.Current.CurrentScreen, this);
                }
                finally
                {
                    // The old path is put back whenever it was overridden, even if generation throws.
                    if (changed)
                    {
                        BoardContext.Current.CurrentScreen.SavePPTFilePath = tempPath;
                    }
                }
            }
            else
            {
                // With no screen there is nothing to generate, and nothing to wait for.
                OperationCompleted = true;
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
            // The response carries only the next action.
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
