// Stands in for the ad-quality SDK's ISAdQualityInitError (the reason handed to
// ISAdQualityInitCallback.adQualitySdkInitFailed); the SDK itself is not part of the PC build.
public enum ISAdQualityInitError
{
    UNKNOWN = 0,
    ILLEGAL_USER_ID,
    ILLEGAL_APP_KEY,
    NO_NETWORK_CONNECTION,
    EXCEPTION_ON_INIT
}
