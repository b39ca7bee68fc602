/// <summary>
/// Two collection scopes: GLOBAL coded 0 and FRIENDS coded 1.
/// </summary>
public enum GPCollectionType  {
	GLOBAL,
	FRIENDS
}
