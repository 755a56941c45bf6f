using System;

namespace BoardSharedStructures
{
    [Serializable]
    public class StringWrapper
    {
        public string String { get; set; }
    }

    /// <summary>
    /// An entity of a data entry page and the element the page shows.
    /// </summary>
    public class LayoutEntityByPage
    {
        public int EntityIdx { get; set; }

        public int CurrentElementIdx { get; set; }
    }

    public class Capsule
    {
        /// <summary>
        /// Path of the capsule file, under the capsules folder.
        /// </summary>
        public string Path { get; set; }
    }

    [Serializable]
    public class BeamScenarioModel
    {
    }

    [Serializable]
    public class BeamClusteringModel
    {
    }
}
