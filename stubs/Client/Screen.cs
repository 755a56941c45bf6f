// Stand-in for a screen of the WPF client, which is not rebuilt here (see README): it keeps the
// screen's selection, file paths and unsaved data entry, and a page designer without layouts;
// the current screen answers the pattern-based allocation message.
using System;
using System.Collections.Generic;
using BoardSharedStructures;
using GalaSoft.MvvmLight.Messaging;
using Procedures;
using ViewModelUtils;

namespace BoardBaseClasses
{
    public class Screen
    {
        public Screen()
        {
            Messenger.Default.Register<PerformDataEntryBasedOnDXMessage>(this, AllocateBasedOnPattern);
        }

        public Guid Guid { get; set; }

        public string ScreenName { get; set; }

        public ClientFilters Filters { get; set; } = new ClientFilters();

        public ClientFilters OriginalSelection { get; set; }

        public ServerFilters ServerFilters { get; set; } = new ServerFilters();

        public PageDesigner PageDesigner { get; set; } = new PageDesigner();

        public string SavePDFFilePath { get; set; }

        public string SaveXPSFilePath { get; set; }

        public string SaveRTFFilePath { get; set; }

        public string SaveDocFilePath { get; set; }

        public string SavePPTFilePath { get; set; }

        /// <summary>
        /// Containers holding data entry not yet saved.
        /// </summary>
        public List<Guid> UnsavedContainers { get; } = new List<Guid>();

        public void SaveATO(Guid container, bool waitForCompletion)
        {
            BoardServerInterface.BoardServerInterface.SaveDataEntry(ScreenName, container);
            UnsavedContainers.Remove(container);
        }

        /// <summary>
        /// The current screen has the server allocate its data entry on the pattern of its data.
        /// </summary>
        void AllocateBasedOnPattern(PerformDataEntryBasedOnDXMessage message)
        {
            if (BoardContext.Current.CurrentScreen == this)
            {
                BoardServerInterface.BoardServerInterface.AllocateBasedOnPattern(ScreenName, PageDesigner.ID);
            }
        }

        public void UndoATO(Guid container)
        {
            UnsavedContainers.Remove(container);
        }
    }

    /// <summary>
    /// The objects of a screen. It has no layout of its own to wait for, so it reports itself
    /// rendered as soon as it is asked to.
    /// </summary>
    public class PageDesigner : IATOContainer
    {
        public Guid ID { get; set; } = Guid.NewGuid();

        public bool IsActive { get; set; }

        public List<ITunerState> TunerStates { get; } = new List<ITunerState>();

        public IEnumerable<ITunerState> Tuners => TunerStates;

        public List<object> Children { get; } = new List<object>();

        IEnumerable<object> IATOContainer.Children => Children;

        public IEnumerable<object> AllChildren => Utils.GetAllContainers(Children);

        public event EventHandler DesignerRendered;

        public void InitializeChildrenForDesignerRenderedNotification()
        {
            DesignerRendered?.Invoke(this, EventArgs.Empty);
        }
    }
}
