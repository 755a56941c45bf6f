/*
 * A serializable configuration type that carries no members.
 */
using System;

namespace BoardSharedStructures.FastTrack
{
    [Serializable]
    public class FastTrackConfiguration
    {
    }
}
