/*
 * Small enumerations shared across the structures. None gives explicit values, so each member is
 * numbered from zero in listed order, and reordering changes those numbers.
 */
namespace BoardSharedStructures
{
    public enum RamBoosterLevel
    {
        none,
        NoBoost
    }

    public enum VarianceModeEnum
    {
        None,
        Absolute,
        Percentage
    }

    public enum CrawlerStatusEnum
    {
        Green,
        Yellow
    }

    public enum BoardMessageBoxImageEnum
    {
        None,
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// Where a capsule is kept.
    /// </summary>
    public enum LocationEnum
    {
        Local,
        Server
    }

    public enum DataReadProtocolType
    {
        ASCII,
        SQL,
        BOARDCONNECTOR
    }
}
