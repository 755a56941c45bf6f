using System;
using System.ComponentModel;

namespace BoardBaseClasses
{
    /// <summary>
    /// Base of the bindable classes: tells listeners which property changed.
    /// </summary>
    [Serializable]
    public abstract class BoardBindableClass : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Marks a property whose changes are not tracked as changes of its owner.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SkipChangeTrackingAttribute : Attribute
    {
    }
}
