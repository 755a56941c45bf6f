using BoardBaseClasses;
using BoardClientLibrary;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities;
using BoardUtilities.Globalization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;

namespace Procedures.Action
{
    /// <summary>
    /// Exports the current screen to RTF, using the same temporary path swap as the other screen
    /// exports.
    /// </summary>
    [Serializable]
    public class RTFExportAction : AbstractExportAction
    {
        public override string Name
        {
            get
            {
                return "Export screen to RTF";
            }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            if (BoardContext.Current.CurrentScreen != null)
            {
                string tempPath = null;
                bool changed = false;
                // If FilePath is set, it replaces the screen's RTF path only for the length of
                // this generation.
                if (!String.IsNullOrEmpty(FilePath))
                {
                    tempPath = BoardContext.Current.CurrentScreen.SaveRTFFilePath;
                    BoardContext.Current.CurrentScreen.SaveRTFFilePath = FilePath;
                    changed = true;
                }

                DocumentGeneration.GenerateRTF(BoardContext.Current.CurrentScreen, this);

                // The old RTF path is restored only if GenerateRTF returns normally. An exception
                // leaves FilePath on the screen.
                if (changed)
                {
                    BoardContext.Current.CurrentScreen.SaveRTFFilePath = tempPath;
                }
            }
        }

        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override PrintType PrintType
        {
            get { return PrintType.RTF; }
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            return new ProcedureActionResponse() { NextAction = context.Procedure.NextAction(this) };
        }
    }
}
