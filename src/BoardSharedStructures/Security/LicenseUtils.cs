namespace BoardSharedStructures.Security
{
    /// <summary>
    /// Licence levels, each including the ones before it.
    /// </summary>
    public enum LicenseType
    {
        None,
        LocalDatabase,
        Standard,
        Server
    }

    public static class LicenseUtils
    {
        /// <summary>
        /// True when the licence the server grants is of the given level or above.
        /// </summary>
        public static bool IsAtLeast(LicenseType licenseType)
        {
            return BoardServerInterface.BoardServerInterface.GetLicenseType() >= licenseType;
        }
    }
}
