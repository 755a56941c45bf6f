using System.Collections.Generic;
using BoardUtilities;

namespace Procedures.Action
{
    /// <summary>
    /// Celle di data entry utilizzate in un Mainqueryclass
    /// </summary>
    public class DataEntryCell
    {
        /// <summary>
        /// Created on first access, so Selections is never null.
        /// </summary>
        List<TypedPair<int,int>> _selections;
        /// <summary>
        /// Elementi del dataentry sheet da selezionare
        /// </summary>
        public List<TypedPair<int, int>> Selections { get { return _selections ?? (_selections = new List<TypedPair<int, int>>()); } }
    }
}
