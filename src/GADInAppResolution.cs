/// <summary>
/// Four purchase resolution outcomes numbered 0 to 3, success being zero.
/// </summary>
public enum GADInAppResolution {
	RESOLUTION_SUCCESS,
	RESOLUTION_FAILURE,
	RESOLUTION_INVALID_PRODUCT,
	RESOLUTION_CANCELLED
}
