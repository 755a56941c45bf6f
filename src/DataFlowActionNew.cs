/*
 * Data flow action whose back-compatibility flag defaults to false. The override returns false
 * when the flag was never set, whereas the base class returns true.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Action;

namespace Procedures.Action
{
    [Serializable]
    public class DataFlowActionNew : DataFlowAction
    {
        public DataFlowActionNew()
            : base()
        {
            // Assigning in the constructor stores an explicit false, so the value no longer counts
            // as unset.
            BackCompatible = false;
        }

        [DefaultValue(false)]
        public override bool BackCompatible
        {
            get { return _BackCompatible ?? false; }
            set
            {
                _BackCompatible = value;
                NotifyPropertyChanged("BackCompatible");
            }
        }
    }

}
