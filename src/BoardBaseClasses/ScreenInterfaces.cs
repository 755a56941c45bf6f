using System;
using System.Collections.Generic;

namespace BoardBaseClasses
{
    /// <summary>
    /// A part of a screen that holds data entry objects and can launch procedures.
    /// </summary>
    public interface IATOContainer
    {
        Guid ID { get; }

        bool IsActive { get; }

        IEnumerable<ITunerState> Tuners { get; }

        IEnumerable<object> Children { get; }
    }

    /// <summary>
    /// A tuner of a screen: the element it shows for one entity.
    /// </summary>
    public interface ITunerState
    {
        int EntityIdx { get; }

        int ElementIdx { get; }
    }

    /// <summary>
    /// A pager of a screen: pages through the elements of one entity.
    /// </summary>
    public interface IPagerControl
    {
        int EntityIdx { get; }
    }
}
