/// <summary>
/// Indicates the way the Ad has been presented to the User.
/// </summary>
public enum ISAdQualityAdType
{
    /// <summary>
    /// An unassigned field of this type holds 0, which is RICH_MEDIA, not UNKNOWN.
    /// </summary>
    UNKNOWN = -1,
    RICH_MEDIA = 0,
    INTERSTITIAL = 1,
    APP_WALL = 2,
    VIDEO = 3,
    REWARDED_VIDEO = 4,
    NATIVE = 5,
    BANNER = 6,
    OFFER_WALL = 7,
    NATIVE_HTML = 8,
    EXTERNAL = 9,
    REWARDED = 10,
    INTERACTIVE = 11
}
