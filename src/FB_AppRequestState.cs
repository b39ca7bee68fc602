/// <summary>
/// Two request states, implicitly coded Pending 0 and Deleted 1.
/// </summary>
public enum FB_AppRequestState {
	Pending,
	Deleted
}
