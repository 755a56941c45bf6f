/*
 * Exports the current screen to XPS as an interactive procedure step. A non-empty FilePath stands
 * in for the screen's SaveXPSFilePath during generation and is swapped back afterwards. An empty
 * FilePath leaves the screen's own path in use. OperationCompleted is set here only when there is
 * no screen.
 */
using BoardBaseClasses;
using BoardClientLibrary;
using BoardUtilities;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Procedures.Action
{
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
                // Example: FilePath "page.xps" with the screen holding "orig.xps" means generation
                // sees "page.xps" and the screen holds "orig.xps" afterwards. The changed flag
                // keeps the write-back to that case.
                if (!String.IsNullOrEmpty(FilePath))
                {
                    tempPath = BoardContext.Current.CurrentScreen.SaveXPSFilePath;
                    BoardContext.Current.CurrentScreen.SaveXPSFilePath = FilePath;
                    changed = true;
                }

                try
                {
                    // The action is passed with the screen to the generator.
                    DocumentGeneration.GenerateXPS(BoardContext.Current.CurrentScreen, this);
                }
                finally
                {
                    // The old path is put back whenever it was overridden, even if generation throws.
                    if (changed)
                    {
                        BoardContext.Current.CurrentScreen.SaveXPSFilePath = tempPath;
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
            get { return PrintType.XPS; }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            // The response only names the next action.
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
