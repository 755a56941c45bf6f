using System.Collections.Generic;
using BoardSharedStructures;

namespace BoardClientLibrary.DataStructures
{
    public class EntityElementsListFactory
    {
        /// <summary>
        /// The entity's element names, by element index from 1.
        /// </summary>
        public List<string> Create(DataDictionary dd, int entityIdx)
        {
            return dd.GetEntity(entityIdx).Elements;
        }
    }
}
