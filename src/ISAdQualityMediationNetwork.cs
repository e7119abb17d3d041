/// <summary>
/// Identifies the mediation network that is used as a gateway where ad requests are integrated with the mediation SDK.
/// </summary>
public enum ISAdQualityMediationNetwork
{
    /// <summary>
    /// The type's default of 0 is ADMOB, not UNKNOWN, so UNKNOWN must be assigned explicitly.
    /// </summary>
    UNKNOWN = -1,
    ADMOB = 0,
    DT_FAIR_BID = 1,
    HELIUM = 2,
    LEVEL_PLAY = 3,
    MAX = 4,
    UNITY = 5,
    SELF_MEDIATED = 6,
    OTHER = 7,

}
