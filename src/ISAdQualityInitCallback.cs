/// <summary>
/// Callback for AdQuality SDK initialization.
/// </summary>
public interface ISAdQualityInitCallback
{
		/// <summary>
		/// Implementations must match these lowercase method names exactly.
		/// </summary>
		void adQualitySdkInitSuccess();

		void adQualitySdkInitFailed(ISAdQualityInitError adQualityInitError, string errorMessage);
}
