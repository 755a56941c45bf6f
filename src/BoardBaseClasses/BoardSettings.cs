using System;

namespace BoardBaseClasses
{
    public static class BoardSettings
    {
        /// <summary>
        /// Root folder of the installation; the process's folder unless set.
        /// </summary>
        public static string BasePath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
    }
}
