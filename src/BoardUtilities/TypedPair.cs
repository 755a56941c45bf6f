using System;

namespace BoardUtilities
{
    /// <summary>
    /// A pair of values of two given types.
    /// </summary>
    [Serializable]
    public class TypedPair<TFirst, TSecond>
    {
        public TFirst First { get; set; }

        public TSecond Second { get; set; }

        public TypedPair()
        {
        }

        public TypedPair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }
    }
}
