/// <summary>
/// Levels of logs to enable for the ISAdQuality SDK.
/// </summary>
public enum ISAdQualityLogLevel
{
    /// <summary>
    /// Later members count up by one, ERROR 1 through VERBOSE 5; inserting a member renumbers those
    /// after it.
    /// </summary>
    NONE = 0,
    ERROR,
    WARNING,
    INFO,
    DEBUG,
    VERBOSE
}
