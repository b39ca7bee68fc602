/// <summary>
/// Two permission statuses, Granted implicitly 0 and Declined 1.
/// </summary>
public enum FB_PermissionStatus  {
	Granted,
	Declined
}
