/// <summary>
/// Four request action types numbered 0 to 3, with Undefined last.
/// </summary>
public enum FB_RequestActionType {
	Send,
	AskFor,
	Turn,
	Undefined
}
