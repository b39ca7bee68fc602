/// <summary>
/// Two game request types coded 1 and 2, so zero has no name.
/// </summary>
public enum GPGameRequestType  {
	TYPE_GIFT = 1,
	TYPE_WISH = 2
}
