using System.IO;
using BoardBaseClasses;

namespace BoardCapsuleManager
{
    /// <summary>
    /// The installation's folders, under BoardSettings.BasePath; each ends with a separator.
    /// </summary>
    public static class BoardCapsuleManager
    {
        public static string BOARD_DIR => BoardSettings.BasePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        public static string DATABASE_DIR => BOARD_DIR + "Database" + Path.DirectorySeparatorChar;

        public static string CAPSULE_DIR => BOARD_DIR + "Capsules" + Path.DirectorySeparatorChar;
    }
}
