/// <summary>
/// The type of the advertisement id from the device.
/// </summary>
public enum ISAdQualityDeviceIdType
{
		/// <summary>
		/// Values follow declaration order, so NONE is 0 and the type's default; reordering
		/// renumbers the others.
		/// </summary>
		NONE,
		GAID,
		IDFA
}
