using System;

namespace BoardUtilities.Globalization
{
    /// <summary>
    /// Text translation. No translation table ships with the library, so every text stands in
    /// its original language.
    /// </summary>
    public static class Localize
    {
        public static Func<string, string> Localizer { get; } = Me;

        public static string Me(string text)
        {
            return text;
        }

        /// <summary>
        /// Translates a text of the current capsule.
        /// </summary>
        public static string CapsuleWithCheckDesignMode(string text)
        {
            return Me(text);
        }
    }
}
