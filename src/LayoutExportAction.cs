/*
 * Abstract base for steps that export a layout's rows to a file. It holds the layout and the
 * target path, and each setter raises a change notification with its property's name.
 */
using System;
using BoardSharedStructures;

namespace Procedures.Action
{
    /// <summary>
    /// Base of the steps that write a layout's rows to a file.
    /// </summary>
    [Serializable]
    public abstract class LayoutExportAction : AbstractAction
    {
        private CoreLayout m_CoreLayout;
        private string m_FilePath;

        public CoreLayout CoreLayout
        {
            get { return m_CoreLayout; }
            set
            {
                m_CoreLayout = value;
                NotifyPropertyChanged("CoreLayout");
            }
        }

        public string FilePath
        {
            get { return m_FilePath; }
            set
            {
                m_FilePath = value;
                NotifyPropertyChanged("FilePath");
            }
        }
    }
}
